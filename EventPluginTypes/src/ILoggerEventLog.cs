using System;
using System.Collections;

namespace EventPluginTypes
{
	/// <summary>
	/// Signature matches IEventPluginControl.pubMessageEvent.
	/// </summary>
	public delegate void MessageEventDelegate(EventLogEntryInfo parEvent);

	/// <summary>
	/// This interface is provided by the logger to the event viewer plugin
	/// </summary>
	public interface ILoggerEventLog
	{

		int			pubGetSourcesNumber();
		string		pubGetSourceName(int parSourceIndex);
		/// <summary>
		/// Each ArrayList is untyped; elements are cast by the caller.
		/// </summary>
		ArrayList	pubGetEventLogArray(int parMaxEventNumber);
		ArrayList  pubGetEventLogArrayStartingFrom(int parIndex);
		ArrayList	pubGetEventLogFilteredByTimeArray(DateTime parBegin, DateTime parEnd);
		
		/// <summary>
		/// The plugin should use the following two methods to turn on and off monitoring.
		/// When monitoring is on, new messages will be sent. If they are off, then the plugin
		/// should present a static view of the data to the user
		/// </summary>
		void		pubStartMonitoring();
		void		pubStopMonitoring();
		/// <summary>
		/// Can serve as the starting index for pubGetEventLogArrayStartingFrom.
		/// </summary>
		int			pubGetCurrentIndex();

	}
}
