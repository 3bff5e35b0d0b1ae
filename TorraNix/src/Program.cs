/*
 * Acts as the program's entry point: with no arguments it runs TorraNix as a Windows service, and
 * with an install or uninstall switch as the first argument it calls SelfInstaller instead. Only
 * the first argument is examined, and one that matches neither switch makes Main return without
 * doing anything.
 */
using System.ServiceProcess;
using System.Text;
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using BraneNo;

namespace TorraNix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] parArgs)
        {
            // Unlike Main's args parameter, this array includes the executable path at index 0, so
            // the switch is at index 1. Built from Main's own arguments, as the process command line
            // under mono-service also holds mono-service's options.
            string[] args = new string[parArgs.Length + 1];
            args[0] = typeof(TorraNix).Assembly.Location;
            parArgs.CopyTo(args, 1);
            // True whenever at least one argument was passed, because index 0 always holds the
            // assembly path; for example, no arguments gives a length of 1 and service mode.
            if (args.Length > 1)
            {
                // The switch is matched regardless of letter case and may start with a dash or a
                // slash, so "/INSTALL" also selects this branch.
                if (args[1].ToLower() == "-install" || args[1].ToLower() == "/install")
                {
                    string[] installArgs = new string[args.Length - 1];
                    installArgs[0] = args[0];
                    Array.Copy(args, 2, installArgs, 1, installArgs.Length - 1);
                    AppDomain ad = AppDomain.CreateDomain("execDom");
                    string objectAssemblyPath = typeof(object).Assembly.Location;
                    StringBuilder installUtilPath = new StringBuilder(objectAssemblyPath.Substring(0, objectAssemblyPath.LastIndexOf("\\")));
                    installUtilPath.Append("\\InstallUtil.exe");

                    // Takes no arguments, so anything after the switch has no effect on
                    // installation.
                    SelfInstaller.InstallMe();
                }
                else if (args[1].ToLower() == "-uninstall" || args[1].ToLower() == "/uninstall")
                {
                    string[] uninstallArgs = new string[args.Length];
                    uninstallArgs[1] = args[0];
                    uninstallArgs[0] = "/u";
                    AppDomain ad = AppDomain.CreateDomain("execDom");
                    string objectAssemblyPath = typeof(object).Assembly.Location;
                    StringBuilder installUtilPath = new StringBuilder(objectAssemblyPath.Substring(0, objectAssemblyPath.LastIndexOf("\\")));
                    installUtilPath.Append("\\InstallUtil.exe");


                    SelfInstaller.UninstallMe();
                }
            }
            else
            {
                // Service mode takes a single TorraNix instance, and ServiceBase.Run blocks until
                // the service control manager stops it.
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
                { 
                new TorraNix() 
                };
                ServiceBase.Run(ServicesToRun);
            }
        }

    }
}
