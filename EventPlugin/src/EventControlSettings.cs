/*
 * Saves the control's two options to EventControlSettings.xml and loads them back through the
 * ObjectToFromFileSerializer base. Callers cast what pubReadSettings returns and fall back to
 * these defaults when it is null.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using CSharpUtils;

namespace EventPlugin
{
	public class EventControlSettings : ObjectToFromFileSerializer
	{
		public static object pubReadSettings()
		{
			return prtReadSettings("EventControlSettings.xml", typeof(EventControlSettings));
		}

		//
		// This method will not work for inherited class
		//
		public void pubWriteSettings()
		{
			prtWriteSettings("EventControlSettings.xml", typeof(EventControlSettings));
		}

		//
		// Public Data
		//
		
		public bool pubShowOnlyLoggerEvents;
		public int pubMaxEventsNumber;

		public EventControlSettings()
		{
			pubShowOnlyLoggerEvents = false;
			pubMaxEventsNumber = 200;
		}

	}
}
