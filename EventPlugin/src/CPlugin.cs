/*
 * Hands the event grid to the host through Common.IPlugin and receives the logger interface and
 * pushed events through IEventPluginControl. The interface must be set before GetControl. When it
 * is missing, GetControl returns whatever control is already stored, or null. Pushed events are
 * forwarded to the current control and dropped when there is none.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Collections;
using EventPluginTypes;

namespace EventPlugin
{

	public class CPlugin : MarshalByRefObject, Common.IPlugin, IEventPluginControl
    {
		//
		// IPlugin Methods 
		//
		public Control GetControl()
		{
			// Each call made while an interface is set builds a fresh control and replaces the
			// stored one; the interface is set before pubInitializeControl because initialization
			// reads through it.
			if(prvILoggerEventLog != null) 
			{
				prvEventControl = new CEventControl();
				prvEventControl.pubEventLogItems = prvEventLogItems;
				prvEventControl.pubSetLoggerEventLogInterface(prvILoggerEventLog);				
				prvEventControl.pubInitializeControl();
			}
			
			return prvEventControl;
		}

		public string GetCaption()
		{
			return "Logger Event Log";
		}
		
		public Icon GetIcon()
		{
			Stream lStream;
				  
			lStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EventPlugin.EventPlugin.ico");
			// Loads the embedded icon resource and asks for its 48x48 size.
			return new Icon(lStream, 48,48);

		}
		
		public MenuItem[] GetMenu()
		{
			if(prvEventControl != null) return prvEventControl.pubGetMenu();
			else return null;
		}
	
		public void ReleasePlugin()
		{
			if(prvEventControl != null) 
			{
				// Disposing also stops the control's polling timer.
				prvEventControl.Dispose();
				prvEventControl = null;
			}
		}
		
		public bool NeedThisConnection(string parConnectioName)
		{
			return false;
		}
		
		public void CheckControl()
		{
		}
		
		public string GetVersion()
		{
			return "1.0.0.4";
		}

		public void Connected(string parConnectionName)
		{
		}

		//
		// IEventPluginControl Methods 
		//
		public void pubSetLoggerEventLogInterface(ILoggerEventLog parILoggerEventLog)
		{
			prvILoggerEventLog = parILoggerEventLog;

			if(prvILoggerEventLog != null) 
			{
				EventControlSettings lSettings;
				
				lSettings = (EventControlSettings)EventControlSettings.pubReadSettings();
				if(lSettings == null)
				{
					lSettings = new EventControlSettings();
					lSettings.pubWriteSettings();
				}

				// Prefetches up to the stored maximum, writing default settings first when none
				// are on file.
				prvEventLogItems = prvILoggerEventLog.pubGetEventLogArray(lSettings.pubMaxEventsNumber);
			}
			
		}
		
		
		public void pubMessageEvent(EventLogEntryInfo parEvent)
		{
			// Events that arrive before GetControl or after ReleasePlugin are dropped.
			if(prvEventControl != null) prvEventControl.pubMessageEvent(parEvent);
		}


		//
		// Private Data
		//
		private ArrayList prvEventLogItems;
		
		private ILoggerEventLog prvILoggerEventLog = null;
		
		private CEventControl prvEventControl = null;

    }

}
