/*
 * Registers a Windows service named BelleVelWinService for installation, with settings read from
 * BelleVelWinService.ini in the current working directory. The constructor first builds the
 * service and process installers with LocalSystem defaults, then reads the [service] section:
 * start=auto makes the service start automatically, and account=user switches to a user account
 * whose name and password come from the file. Once read, the password entry in the file is
 * overwritten with asterisks.
 */
using System;
using System.IO;
using System.Text;

using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;

namespace BelleVel
{
	/// <summary>
	/// Summary description for BelleVelInstaller.
	/// </summary>
    [RunInstallerAttribute(true)]
	public class BelleVelInstaller : Installer
	{
        private ServiceInstaller serviceInstaller1;
        private ServiceProcessInstaller serviceProcessInstaller1;

        private System.ComponentModel.Container components = null;

		public BelleVelInstaller()
		{
            // Set true only as the last step of the try block, so the finally block can tell
            // whether any step threw.
            bool fSuccessfulExit = false;

            try
            {
			    InitializeComponent();
                // The path depends on the process's working directory at install time, not on the
                // assembly's location.
                String inifile = Directory.GetCurrentDirectory() + "\\BelleVelWinService.ini";

                StringBuilder sbSetting = new StringBuilder(1024);
                String sCommonSection = "service";

                // see if we should make the service auto start
                String key = "start";
                String defaultVal = "manual";
                // The Windows call fills the buffer with the stored value, or with the default if
                // the key is missing, truncated to the 1024-character capacity.
                int result = Module1.GetPrivateProfileString(sCommonSection, key, defaultVal, sbSetting, sbSetting.Capacity, inifile);
                // The comparison is case-sensitive, so "Auto" leaves the default start mode.
                if (string.Compare(sbSetting.ToString(), "auto") == 0)
                {
                    this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
                }

                // check the service account type
                key = "account";
                defaultVal = "localsystem";
                result = Module1.GetPrivateProfileString (sCommonSection, key, defaultVal, sbSetting, sbSetting.Capacity, inifile);
                // Any value other than exactly "user" keeps the LocalSystem account set in
                // InitializeComponent.
                if (string.Compare(sbSetting.ToString(), "user") == 0)
                {
                    // retrieve the specified user name
                    this.serviceProcessInstaller1.Account = ServiceAccount.User;
                    key = "username";
                    defaultVal = "";
                    result = Module1.GetPrivateProfileString (sCommonSection, key, defaultVal, sbSetting, sbSetting.Capacity, inifile);
                    String Username = sbSetting.ToString();
                    // A name already starting with '.' is left as it is, and an empty name stays
                    // empty. For example, "svc" becomes ".\svc".
                    if (Username.Length > 0 && Username[0] != '.')
                    {
                        // Prepend the '.' domainname so we can use local accounts
                        Username = ".\\";
                        // The buffer still holds the name just read, since no other read has
                        // happened since then.
                        Username = Username + sbSetting.ToString();
                    }

                    this.serviceProcessInstaller1.Username = Username;

                    // retieve the specified password
                    key = "password";
                    defaultVal = "";
                    result = Module1.GetPrivateProfileString (sCommonSection, key, defaultVal, sbSetting, sbSetting.Capacity, inifile);
                    this.serviceProcessInstaller1.Password = sbSetting.ToString();

                    // update the ini file to change the saved password to something else
                    String delPasswd = "******";
                    // The password has already been copied into the installer, so only the stored
                    // entry changes.
                    result = Module1.WritePrivateProfileString (sCommonSection, key, delPasswd, inifile);
                }
                else
                {
                    // Clears the "0" values set in InitializeComponent, so the LocalSystem account
                    // gets no credentials.
                    this.serviceProcessInstaller1.Password = null;
                    this.serviceProcessInstaller1.Username = null;
                }

                fSuccessfulExit = true;

            } // end try
            finally
            {
                if (!fSuccessfulExit)
                {
                    // Releases the installer's resources before the exception leaves the
                    // constructor.
                    base.Dispose (true);
                }
            }
		}

		/// <summary>
		/// Must run before the constructor reads settings, because the constructor changes the two
		/// installers created here.
		/// </summary>
		private void InitializeComponent()
		{
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();

            //
            // serviceInstaller1
            //
            this.serviceInstaller1.ServiceName = "BelleVelWinService";
            
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = "0";
            this.serviceProcessInstaller1.Username = "0";

            //
            // Add the installers to the Installer Collection
            //
            Installers.AddRange (new System.Configuration.Install.Installer[] {this.serviceInstaller1, this.serviceProcessInstaller1 });
		}
	}
}
