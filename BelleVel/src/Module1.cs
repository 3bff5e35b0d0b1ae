/// <summary>
/// Declarations for the Win32 INI file functions. Each name maps to the Kernel32 export of the same
/// name.
/// </summary>
class Module1
{
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint="GetPrivateProfileString")]
    public static extern int GetPrivateProfileString(string s1, string s2, string s3, System.Text.StringBuilder s4, int l, string s5);

    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint="WritePrivateProfileString")]
    public static extern int WritePrivateProfileString(string s1, string s2, string s3, string s4);
}
