using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Text;
using System.Runtime.Remoting;
using System.ComponentModel.Design;
using System.Runtime.Remoting.Services;
using System.IO;
using System.Windows.Forms;
using LoggerPluginConnection;

namespace BraneNo
{
    /// <summary>
    /// Windows service hosting the logger server; Main runs it, or installs or uninstalls it.
    /// </summary>
    public class BraneNo : ServiceBase
    {
        private IContainer components;
        private NotifyIcon notifyIcon1;
        private LoggerServerHandler prvLoggerServerHandler;
        // Why there is no server to start: the handler or the remoting setup failed.
        private Exception prvServerException;

        public BraneNo()
        {
            // Each step has its own try so a failure does not skip the later steps.
            Exception eWhereDoesException = null;
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                eWhereDoesException = e;
            }
            try
            {
                // Services start in the system directory, so this must come before the remoting
                // setup for its relative config name to resolve beside the executable. The
                // assembly's own folder, as under mono-service the startup path is mono-service's.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(BraneNo).Assembly.Location));
            }
            catch (Exception e)
            {
                eWhereDoesException = e;
            }
            try
            {
                prvLoggerServerHandler = new LoggerServerHandler();
            }
            catch (Exception e)
            {
                eWhereDoesException = prvServerException = e;
            }
            try
            {
                RemotingConfiguration.Configure("BraneNo.exe.config");
            }
            catch (Exception e)
            {
                eWhereDoesException = prvServerException = e;
            }
        }

        
        /// <summary> 
        /// Clean up any resources being used. 
        /// </summary> 
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param> 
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

        /// <summary> 
        /// Set things in motion so your service can do its work. 
        /// </summary> 
        protected override void OnStart(string[] args)
        {
            // A failure in the constructor or in starting the server fails the start, so the
            // service never reports as started without a server.
            if (prvServerException != null)
                throw prvServerException;
            try
            {
                prvLoggerServerHandler.pubStartServer();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Pausing stops the logger server, and continuing starts it again.
        /// </summary>
        protected override void OnPause()
        {
            prvLoggerServerHandler.pubStopServer();
        }

        protected override void OnContinue()
        {
            prvLoggerServerHandler.pubStartServer();
        }

        /// <summary> 
        /// Stop this service. 
        /// </summary> 
        protected override void OnStop()
        {
            // Asks for 90 seconds more before the stop counts as hung; it must come before the
            // blocking stop call. Mono's ServiceBase does not implement it: the server stops anyway.
            try
            {
                RequestAdditionalTime(90000);
            }
            catch (NotImplementedException)
            {
            }
            prvLoggerServerHandler.pubStopServer();
        }

        
        /// <summary>
        /// The main entry point for the process
        /// </summary>
        static void Main(string[] parArgs)
        {
            // Element 0 is the executable path, so a length above 1 means a switch was given; only
            // the first switch is checked, case-insensitively. Built from Main's own arguments, as
            // the process command line under mono-service also holds mono-service's options.
            string[] cmdArgs = new string[parArgs.Length + 1];
            cmdArgs[0] = typeof(BraneNo).Assembly.Location;
            parArgs.CopyTo(cmdArgs, 1);
            if (cmdArgs.Length > 1)
            {
                if (cmdArgs[1].ToLower() == "-install" || cmdArgs[1].ToLower() == "/install")
                {
                    string[] args = new string[(cmdArgs.Length - 1)];
                    args[0] = cmdArgs[0];
                    Array.Copy(cmdArgs, 2, args, 1, (args.Length - 1));
                    AppDomain installDomain = AppDomain.CreateDomain("execDom");
                    Type progType = typeof(Object);
                    string strtppath = progType.Assembly.Location;
                    StringBuilder strbldr = new StringBuilder(strtppath.Substring(0, strtppath.LastIndexOf("\\")));
                    strbldr.Append("\\InstallUtil.exe");
                    SelfInstaller.InstallMe();
                }
                else if (cmdArgs[1].ToLower() == "-uninstall" || cmdArgs[1].ToLower() == "/uninstall")
                {
                    string[] args = new string[cmdArgs.Length];
                    args[1] = cmdArgs[0];
                    args[0] = "/u";
                    AppDomain installDomain = AppDomain.CreateDomain("execDom");
                    Type progType = typeof(Object);
                    string strtppath = progType.Assembly.Location;
                    StringBuilder strbldr = new StringBuilder(strtppath.Substring(0, strtppath.LastIndexOf("\\")));
                    strbldr.Append("\\InstallUtil.exe");
                    SelfInstaller.UninstallMe();
                }
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
		            { 
			            new BraneNo() 
		            };
                // Without a switch the process is taken to be started by the service control
                // manager; Run blocks until the service stops.
                ServiceBase.Run(ServicesToRun);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BraneNo));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // BraneNo
            // 
            this.AutoLog = false;
            this.CanPauseAndContinue = true;
            this.ServiceName = "BraneNo";

        }
    }
}
