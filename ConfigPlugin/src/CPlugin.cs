using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Common;
using ConfigPluginTypes;

namespace ConfigPlugin
{
	/// <summary>
	/// The configuration plug-in: its control lists the configuration (section, parameter, value)
	/// read through ILoggerConfig, and reads it again after a notification. No editing.
	/// </summary>
	public class CPlugin : MarshalByRefObject, IPlugin, IConfigPluginControl, IConfigNotificator
	{
		private ILoggerConfig prvILoggerConfig = null;
		private ListView prvListView = null;
		// set by the connection and the notifications (remoting threads), read on the UI thread
		private volatile bool prvReadAgain = true;

		#region IPlugin Members

		public Control GetControl()
		{
			// no control before the connection has given the configuration interface
			if (prvListView == null && prvILoggerConfig != null)
			{
				prvListView = new ListView();
				prvListView.View = View.Details;
				prvListView.FullRowSelect = true;
				prvListView.Columns.Add("Section", 100, HorizontalAlignment.Left);
				prvListView.Columns.Add("Parameter", 150, HorizontalAlignment.Left);
				prvListView.Columns.Add("Value", 300, HorizontalAlignment.Left);
				prvReadAgain = true;
				CheckControl();
			}
			return prvListView;
		}

		public string GetCaption()
		{
			return ("Configuration");
		}

		public Icon GetIcon()
		{
			return null;
		}

		public MenuItem[] GetMenu()
		{
			return null;
		}

		public void ReleasePlugin()
		{
			if (prvListView != null)
			{
				prvListView.Dispose();
				prvListView = null;
			}
		}

		public bool NeedThisConnection(string parConnectionName)
		{
			return parConnectionName == "ConfigPluginConnection";
		}

		/// <summary>
		/// Called by ConfApp's timer on the UI thread: the list is read again here after a notification.
		/// </summary>
		public void CheckControl()
		{
			if (prvListView == null || prvILoggerConfig == null || !prvReadAgain)
				return;
			prvReadAgain = false;
			try
			{
				prvListView.BeginUpdate();
				prvListView.Items.Clear();
				int locSectionNumber = prvILoggerConfig.GetSectionNumber();
				for (int locSectionCounter = 0; locSectionCounter < locSectionNumber; locSectionCounter++)
				{
					SectionInfo locSectionInfo = prvILoggerConfig.GetSectionInfo(locSectionCounter);
					for (int locParameterCounter = 0; locParameterCounter < locSectionInfo.pubParameterNumber; locParameterCounter++)
					{
						Parameter_Info locParameter_Info = prvILoggerConfig.GetParameter_Info(locSectionCounter, locParameterCounter);
						prvListView.Items.Add(new ListViewItem(new string[] { locSectionInfo.pubSectionName, locParameter_Info.pubParameterName, locParameter_Info.pubParameterValue }));
					}
				}
			}
			catch (Exception locEx)
			{
				Trace.WriteLine("ConfigPlugin.CheckControl: " + locEx.ToString());
			}
			finally
			{
				prvListView.EndUpdate();
			}
		}

		public string GetVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		public void Connected(string parConnectionName)
		{
			if (parConnectionName == "ConfigPluginConnection")
			{
				prvReadAgain = true;
			}
		}

		#endregion

		#region IConfigPluginControl Members

		public void pubSetLoggerConfigInterface(ILoggerConfig parILoggerConfig)
		{
			prvILoggerConfig = parILoggerConfig;
		}

		public void pubCheckConfiguration()
		{
			// nothing to check: this plug-in changes no parameter
		}

		#endregion

		#region IConfigNotificator Members

		public void pubNewConfigurationEvent(ConfigurationEventArgs locEvent)
		{
			prvReadAgain = true;
		}

		public void pubNewSettingsEvent()
		{
			prvReadAgain = true;
		}

		#endregion

		/// <summary>
		/// ConfApp and the configuration service hold this object as long as they run.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
