/*
 * Runs the purge server as a Windows service. On start it prepares the working directory and
 * remoting, then creates and starts a RemotePurgeServer; on stop it stops that same instance.
 */
using System.ServiceProcess;
using CSharpUtils;
using PurgePluginConnection;

namespace TorraNix
{
    /// <summary>
    /// Windows service hosting the purge server; it publishes PurgeReflection as TorraNix.exe.config says.
    /// </summary>
    public class TorraNix : ServiceBase
    {
        private RemotePurgeServer prvRemotePurgeServer;

        public TorraNix()
        {
            this.ServiceName = "TorraNix";
        }

        protected override void OnStart(string[] args)
        {
            CommonServerInitialization.ConfigureWorkingDirectoryAndRemoting();
            prvRemotePurgeServer = new RemotePurgeServer();
            prvRemotePurgeServer.pubStart();
        }

        protected override void OnStop()
        {
            prvRemotePurgeServer.pubStop();
        }
    }
}
