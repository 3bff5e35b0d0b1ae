/// <summary>
/// Declares bindings to the Windows kernel32 functions that read a value from, and write a value
/// to, a section and key of an ini file.
/// </summary>
class Module1
{
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint="GetPrivateProfileString")]
    public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);

    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint="WritePrivateProfileString")]
    public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);
}
