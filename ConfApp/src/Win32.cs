using System.Runtime.InteropServices;

namespace ConfApp
{
	/// <summary>
	/// user32 calls that bring the window of a running copy back when a second copy starts.
	/// </summary>
	public class Win32
	{
		[DllImport("user32.dll")]
		public static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(int hWnd, int nCmdShow);
	}
}
