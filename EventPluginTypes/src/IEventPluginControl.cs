namespace EventPluginTypes
{
	/// <summary>
	/// This is the interface that the plugin should implement
	/// </summary>
	public interface IEventPluginControl
	{
		/// <summary>
		/// The host hands the plugin its query and monitoring interface through this call.
		/// </summary>
		void		pubSetLoggerEventLogInterface( ILoggerEventLog parILoggerEventLog);
		/// <summary>
		/// Receives one entry per call.
		/// </summary>
		void		pubMessageEvent( EventLogEntryInfo parEvent );
		
	}

}
