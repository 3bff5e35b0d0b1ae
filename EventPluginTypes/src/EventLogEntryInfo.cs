/*
 * Holds one event log entry as a serializable record of message, type name, source, write time and
 * index, filled field by field or copied from a System.Diagnostics.EventLogEntry.
 */
using System;
using System.Diagnostics;

namespace EventPluginTypes
{
	/// <summary>
	/// Structure used to pass an event log entry between the main
	/// application and the plugin.
	/// </summary>
	[Serializable()]
	public class EventLogEntryInfo
	{
		public String  pubMessage;
		public String pubType;
		public String pubSource;
		public DateTime pubTime;
		public Int32 pubIndex;

		/// <summary>
		/// Leaves the strings null, pubTime at DateTime.MinValue and pubIndex at zero.
		/// </summary>
		public EventLogEntryInfo()
		{
			pubMessage = null;
			pubType = null;
			pubSource = null;
		}

		public EventLogEntryInfo(String parMessage, String parType, 
			String parSource,
			DateTime parTime, Int32 parIndex)
		{
			pubMessage	= parMessage;
			pubType = parType;
			pubSource = parSource;
			pubTime = parTime;
			pubIndex = parIndex;
		}

		public EventLogEntryInfo(EventLogEntry parEventLogEntry)
		{
			pubMessage = parEventLogEntry.Message;
			// Stores the entry type as its enum name, such as "Error", rather than the enum value.
			pubType = parEventLogEntry.EntryType.ToString();
			pubSource = parEventLogEntry.Source;
			pubTime = parEventLogEntry.TimeWritten;
			pubIndex = parEventLogEntry.Index;
		}
	}
}
