using System.ServiceProcess;
using CSharpUtils;
using EventPluginConnection;

namespace WellavexEventWinService
{
    /// <summary>
    /// Windows service hosting the event server: LoggerEventLog over the Application event log,
    /// published as WellavexEventWinService.exe.config says.
    /// </summary>
    public class WellavexEventWinService : ServiceBase
    {
        private EventServerHandler prvEventServerHandler;

        public WellavexEventWinService()
        {
            this.ServiceName = "WellavexEventWinService";
        }

        protected override void OnStart(string[] args)
        {
            // The handler exists before the channel opens, since LoggerEventLog reaches it statically.
            prvEventServerHandler = new EventServerHandler();
            CommonServerInitialization.ConfigureWorkingDirectoryAndRemoting();
        }

        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new WellavexEventWinService() });
        }
    }
}
