using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace ConfApp
{
	/// <summary>
	/// Program class.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// default configuration files names
		/// </summary>
		const string ConfigurationDefaultsFolderName = "ConfappDefaultSettings";

		/// <summary>
		/// Copies the specified file to the per-user data directory if it doesn't already exist.
		/// </summary>
		/// <param name="filename">File name.</param>
		private static void CopyDefaults(string filename)
		{
			// We need a base path that is always going to be accessible, in contrast to where we're started
			// which could be from a network share or locked down machine.
			string defaultsFolder = System.Windows.Forms.Application.StartupPath + "\\" + ConfigurationDefaultsFolderName + "\\";
			// Defaults are only copied when missing, so a user's edited files are never
			// overwritten.
			String perUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ConfApp\\";

			// Create directory if needed.
			if (!Directory.Exists(perUserFolder))
				Directory.CreateDirectory(perUserFolder);

			if (!File.Exists(perUserFolder + filename))
			{
				File.Copy(defaultsFolder + filename, perUserFolder + filename);
			}
		}

		/// <summary>
		/// Set the current directory to a valid and accessable location
		/// and copy files in there.
		/// </summary>
		private static void SetupWorkingDirectoryAndSettings()
		{
			CopyDefaults("Confapp.exe.config");
			CopyDefaults("plugin.cfg");
			CopyDefaults("ConfigControlSettings.def");
			CopyDefaults("ConfigControlSettings.xml");

			String newPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ConfApp";
			// Relative file names used later resolve against the per-user folder holding the
			// copied settings.
			Directory.SetCurrentDirectory(newPath);
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			SetupWorkingDirectoryAndSettings();

			string mtxName = "IntegrationUtilityIsRunning";
						
			try
			{
				// If the named handle exists, another instance runs; its window is restored
				// instead of starting a second one.
				EventWaitHandle.OpenExisting(mtxName);
				int ptr = Win32.FindWindow(null, "DLI Logger Integration Utility");
				// 9 is passed as the show command for the found window.
				Win32.ShowWindow(ptr, 9);
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// The handle lives as long as the form runs, marking this instance as running
				// until it closes.
				EventWaitHandle mtx = new EventWaitHandle(true, EventResetMode.ManualReset, mtxName);
				Application.DoEvents();
				Application.Run(new FormMain());
				mtx.Close();
			}
		}
	}
}
