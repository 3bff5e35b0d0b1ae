/*
 * Installs or uninstalls this executable as a service by passing its own path to the framework
 * installer, which runs its RunInstaller-marked installers. Each method returns false on any
 * exception instead of throwing.
 */
using System.Configuration.Install;
using System.Reflection;

namespace BraneNo
{
    public static class SelfInstaller
    {
        private static readonly string _exePath = Assembly.GetExecutingAssembly().Location;
        public static bool InstallMe()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new string[] { _exePath });
            }
            catch
            {
                return false;
            }
            return true;
        }
        public static bool UninstallMe()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new string[] { "/u", _exePath });
            }
            catch
            {
                return false;
            }
            return true;
        }

    }
}
