/*
 * Keeps a list of plugins and, on connect, obtains a remoting proxy to the logger configuration
 * object at the given URI, verifies the service reports it started, then gives each plugin the
 * proxy and subscribes it to change notifications before calling its Connected method. Plugins
 * must be attached before connecting, since only those already in the list are wired up.
 * Disconnect unsubscribes each listed plugin and drops the proxy, and the reported service state
 * follows from whether a proxy is held.
 */
using System;
using System.Collections;

using Common;
using ConfigPluginTypes;
using ControlServer;

namespace ConfigPluginConnection
{
	public class ConfigPluginConnection : IConnection
	{
		public ConfigPluginConnection()
		{
		}

		private ArrayList prvPluginCollection = new ArrayList ();
		private RemoteLoggerConfig prvRemoteLoggerConfig;
		private StatusBarEventArgs prvStatusBarEventArgs = new StatusBarEventArgs ();
		public StatusBarEventArgs pubGetStatusBarArgs ()
		{
			if (prvRemoteLoggerConfig != null)
			{
				prvStatusBarEventArgs.pubString = "";
				prvStatusBarEventArgs.pubColor = 0;
			}
			else
			{
				prvStatusBarEventArgs.pubString = "";
				prvStatusBarEventArgs.pubColor = 0;
			}
			return prvStatusBarEventArgs;
		}

		public void pubAttachToPlugin (IPlugin parIPlugin)
		{
			// Duplicates are judged by caption alone, so a second plugin whose caption matches an
			// attached one is silently ignored and the list keeps the first.
			foreach (IPlugin plg in prvPluginCollection)
			{
				if (parIPlugin.GetCaption () == plg.GetCaption ())
				{
					return;
				}
			}
			prvPluginCollection.Add (parIPlugin);
		}

		public void pubDetachFromPlugin ()
		{
			prvPluginCollection.Clear ();
		}

		public void pubConnectToLoggerServer (string parURI)
		{
			try
			{
				// Activator.GetObject only builds a proxy without contacting the server, so a
				// wrong address or a stopped service first shows up at the WasStarted call below.
				prvRemoteLoggerConfig = (RemoteLoggerConfig) Activator.GetObject (typeof (RemoteLoggerConfig), parURI + "/BelleVel/RemoteLoggerConfig");
			}
			catch (Exception)
			{
				throw;
			}

			if (!prvRemoteLoggerConfig.WasStarted ())
			{
				// Not connected: the service state reads stopped.
				prvRemoteLoggerConfig = null;
				throw new Exception ("BelleVel wasn't started");
			}

			try
			{
				// A round trip to the service that throws if it cannot be reached, before any
				// plugin is wired.
				prvRemoteLoggerConfig.GetSectionNumber ();

				IPlugin plgIPlugin;
				foreach (object objIPlugin in prvPluginCollection)
				{
					// Every attached plugin must also implement IConfigPluginControl and
					// IConfigNotificator; a plugin lacking either throws an InvalidCastException,
					// leaving plugins earlier in the list already wired.
					plgIPlugin = (IPlugin) objIPlugin;
					((IConfigPluginControl) plgIPlugin).pubSetLoggerConfigInterface (prvRemoteLoggerConfig);
					prvRemoteLoggerConfig.SetConfigNotificator ((IConfigNotificator) plgIPlugin);
					plgIPlugin.Connected ("ConfigPluginConnection");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public void pubDisconnectFromLoggerServer ()
		{
			IPlugin plgIPlugin;
			foreach (object objIPlugin in prvPluginCollection)
			{
				plgIPlugin = (IPlugin) objIPlugin;
				// Requires a prior successful connect: with plugins attached and no proxy held,
				// this dereference throws.
				prvRemoteLoggerConfig.ResetConfigNotificator ((IConfigNotificator) plgIPlugin);
			}
			prvRemoteLoggerConfig = null;
		}

		/// <summary>
		/// Any failure, including the NullReferenceException raised when no proxy is held, is
		/// caught and reported as false.
		/// </summary>
		public bool pubCheckConnection ()
		{
			try
			{
				prvRemoteLoggerConfig.GetSectionNumber ();
			}
			catch
			{
				return false;
			}
			return true;
		}

		public string pubGetDefaultPort()
		{
			return "8088";
		}

		public void pubPluginVisibleChanged(bool parVisible)
		{
		}

		/// <summary>
		/// Reports Active whenever a proxy is held, without contacting the service.
		/// </summary>
		public int pubGetServiceState (){
			if (prvRemoteLoggerConfig == null) return (int) ServiceState.Stop;
			else return (int) ServiceState.Active;
		}

		public string pubGetServiceName(){
			return "BelleVelWinService";
		}

	}
}
