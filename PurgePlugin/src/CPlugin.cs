/*
 * Serves as a host-facing plugin that builds a purge UI control and relays host calls and purge
 * progress events to it. The host hands in a purge-control interface and a logger-config
 * interface, which are only stored until GetControl builds a CPurgeControl from them. GetControl
 * needs pubSetPurgeControlInterface first; until then it returns the control already held, which
 * starts as null. Once a control exists, the event, menu and validate calls go to it, and
 * ReleasePlugin disposes it and sets it back to null.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Common;
using PurgePluginTypes;
using ConfigPluginTypes;

namespace PurgePlugin
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets a host in another application domain call this object
	/// through a proxy instead of a copy.
	/// </summary>
	public class CPlugin : MarshalByRefObject, IPlugin, IPurgeEvent, IPurgePluginControl, IConfigPluginControl, IConfigNotificator
	{
		public		CPurgeControl			pubPurgeControl		= null;
		private		IPurgeControl			prvIPurgeControl	= null;
		private		ILoggerConfig			prvILoggerConfig	= null;

		public void pubNewConfigurationEvent(ConfigurationEventArgs locEvent)
		{
		}

		public void pubNewSettingsEvent()
		{
		}



		#region IPlugin Members

		public Control GetControl()
		{
			if (prvIPurgeControl != null)
			{
				// The purge interface is set before pubInitializeControl runs. The logger config
				// is set after it and may still be null; Connected passes it again once the config
				// connection arrives.
				CPurgeControl locCPurgeControl		= new CPurgeControl();
				locCPurgeControl.pubSetPurgeControlInterface(prvIPurgeControl);
				locCPurgeControl.pubInitializeControl();
				locCPurgeControl.pubSetLoggerConfigInterface(prvILoggerConfig);

				pubPurgeControl	= locCPurgeControl;
			}
			return pubPurgeControl;
		}

		public string GetCaption()
		{
			return ("Purge Utility");
		}

		public Icon GetIcon()
		{
			Assembly	locExecutingAssembly	= Assembly.GetExecutingAssembly();
			// Reads the icon embedded in this assembly and asks for its 48 by 48 size.
			return new Icon(locExecutingAssembly.GetManifestResourceStream("PurgePlugin.PurgePlugin.ico"), 48,48);
		}

		public MenuItem[] GetMenu()
		{
			if (pubPurgeControl == null)
			{
				return null;
			}

			return pubPurgeControl.pubGetMenuItems();
		}

		public void ReleasePlugin()
		{
			if (pubPurgeControl !=null)
			{
				pubPurgeControl.Dispose();
				pubPurgeControl = null;
			}
		}

		public bool NeedThisConnection(string parConnectioName)
		{
			// Exact, case-sensitive match: only this connection name gets true, and any other name
			// or null gets false.
			if (parConnectioName == "ConfigPluginConnection")
			{
				return true;
			}
			return false;
		}

		public void CheckControl()
		{
		}


		public string GetVersion()
		{
			return "1.0.0.3";
		}

		#endregion

		public void Connected(string parConnectionName)
		{
			if (parConnectionName == "ConfigPluginConnection"
				&& pubPurgeControl != null)
			{
				pubPurgeControl.pubSetLoggerConfigInterface(prvILoggerConfig);
			}
		}

		#region IPurgeEvent Members

		/// <summary>
		/// Each forwarding method drops the event while no control exists.
		/// </summary>
		public void pubPurgeEvent(PurgeEventArgs locEvent)
		{
			if (pubPurgeControl != null)
			{
				pubPurgeControl.pubPurgeEvent(locEvent);
			}
		}

		public void pubPurgeLineEvent(PurgeLineEventArgs locEvent)
		{
			if (pubPurgeControl != null)
			{
				pubPurgeControl.pubPurgeLineEvent(locEvent);
			}
		}

		public void pubPurgeDriveEvent(PurgeDriveEventArgs locEvent)
		{
			if (pubPurgeControl != null)
			{
				pubPurgeControl.pubPurgeDriveEvent(locEvent);
			}
		}

		public void pubPurgeDrivesNumberEvent(PurgeDrivesNumberEventArgs locEvent)
		{
			if (pubPurgeControl != null)
			{
				pubPurgeControl.pubPurgeDrivesNumberEvent(locEvent);
			}
		}

		public void pubPurgeLinesNumberEvent(PurgeLinesNumberEventArgs locEvent)
		{
			if (pubPurgeControl != null)
			{
				pubPurgeControl.pubPurgeLinesNumberEvent(locEvent);
			}
		}

		public IPurgeEvent pubGetIPurgeEventInterface()
		{
			// Returns this same object so the host can register it as the receiver of purge
			// events.
			return this;
		}

		#endregion



		#region IPurgePluginControl Members

		public void pubSetPurgeControlInterface(IPurgeControl parIPurgeControl)
		{
			prvIPurgeControl	= parIPurgeControl;
		}

		public void pubValidate()
		{
			if (pubPurgeControl != null)
			{
				pubPurgeControl.pubValidate();
			}
		}
		#endregion


		#region IConfigPluginControl Members

		public void pubSetLoggerConfigInterface(ILoggerConfig parILoggerConfig)
		{
			prvILoggerConfig	= parILoggerConfig;
		}
		#endregion

		#region IConfigNotificator Members

		public void pubCheckConfiguration()
		{
		}
		#endregion

	}
}
