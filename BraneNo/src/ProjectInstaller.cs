/*
 * Sets how the service is registered when the framework installer runs this assembly. The designer
 * setup registers the BraneNo service under LocalSystem. The constructor then reads a BraneNo.ini
 * file, which can switch the service to automatic start or to a user account with credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;

namespace BraneNo
{
    /// <summary>
    /// Marked so that ManagedInstallerClass.InstallHelper, called from SelfInstaller, finds and
    /// runs this installer.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        #region Imports
        [DllImport("KERNEL32.DLL")]
        public static extern int GetPrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            System.Text.StringBuilder lpReturnedString,
            int nSize,
            string lpFileName);

        [DllImport("KERNEL32.DLL")]
        public static extern int WritePrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpString,
            string lpFileName);

        #endregion
        private System.ServiceProcess.ServiceInstaller serviceInstaller;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;


        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ProjectInstaller()
        {
            InitializeComponent();

			string lpAppName = "service";
			string lpKeyName = "start";
			string lpDefault = "manual";
			// Resolved against the process's current directory at install time, which need not be
			// the executable's folder.
			string lpFileName = Environment.CurrentDirectory + "\\BraneNo.ini";

			// One buffer is reused for every read, and each call overwrites it. Values longer than
			// its capacity come back cut short.
			StringBuilder buffer = new StringBuilder(1024);
			GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, buffer, buffer.Capacity, lpFileName);
			// Exact, case-sensitive match: only "auto" changes the start mode, and anything else
			// leaves the ServiceInstaller default.
			if (buffer.ToString() == "auto")
			{
				serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			}

			lpKeyName = "account";
			lpDefault = "localsystem";
			GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, buffer, buffer.Capacity, lpFileName);
			// Only "user" replaces the LocalSystem account set in InitializeComponent.
			if (buffer.ToString() == "user")
			{
				serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.User;
				lpKeyName = "username";
				lpDefault = "";
				GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, buffer, buffer.Capacity, lpFileName);
				string strUser = buffer.ToString();
				// A name without a leading dot is taken as a local account: "svc" becomes ".\svc",
				// ".\svc" is kept, and an empty name stays empty.
				if (strUser.Length > 0 && strUser[0] != '.')
				{
					strUser = ".\\" + strUser;
				}
				serviceProcessInstaller.Username = strUser;
				lpKeyName = "password";
				lpDefault = "";
				GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, buffer, buffer.Capacity, lpFileName);
				serviceProcessInstaller.Password = buffer.ToString();
				// Clear password from ini file
				WritePrivateProfileString(lpAppName, lpKeyName, "******", lpFileName);
			}
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // serviceInstaller
            // 
            this.serviceInstaller.ServiceName = "BraneNo";
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});

        }
    }
}
