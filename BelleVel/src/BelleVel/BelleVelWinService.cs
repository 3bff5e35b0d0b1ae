using System;
using System.ServiceProcess;

using ControlServer;
using CSharpUtils;

namespace BelleVel
{
	/// <summary>
	/// The configuration service: serves the configuration INI of its folder to the plug-ins through
	/// RemoteLoggerConfig, published as BelleVelWinService.exe.config says (tcp port 8088).
	/// </summary>
	public class BelleVelWinService : ServiceBase
	{
		private MainServiceThread prvMainServiceThread;

		public BelleVelWinService()
		{
			this.ServiceName = "BelleVelWinService";
		}

		/// <summary>
		/// The current directory becomes the exe folder first: the INI is read from there.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			CommonServerInitialization.ConfigureWorkingDirectoryAndRemoting();
			prvMainServiceThread = new MainServiceThread();
		}

		static void Main()
		{
			ServiceBase.Run(new ServiceBase[] { new BelleVelWinService() });
		}
	}
}
