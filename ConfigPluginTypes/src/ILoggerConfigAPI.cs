namespace ConfigPluginTypes
{
	//
	// Logger interface provided to plugin
	//
	public interface ILoggerConfig
	{
		//
		// Called by plugin during pubSetLoggerConfigInterface
		//
		void SetConfigNotificator(IConfigNotificator parIConfigNotificator);
		//--

		void ResetConfigNotificator(IConfigNotificator parIConfigNotificator);
		//
		// Called by plugin
		//
		// ? informal only
		string GetConfigurationID();
		// ? informal only
		string GetSettingsID();
		//
		//

		int GetSectionNumber();
		/// <summary>
		/// Section and parameter lookups come in two forms, by number and by name; both return the
		/// shared info types above.
		/// </summary>
		SectionInfo GetSectionInfo(int parSectionNumber);
		Parameter_Info GetParameter_Info(int parSectionNumber, int parParameterNumber);

		SectionInfo GetSectionInfoByName(string parSectionName);
		Parameter_Info GetParameter_InfoByName(string parSectionName, string parParameterName);
		 
		bool SetParameterValue(int parSectionNumber, int parParameterNumber,string parValue);
		/// <summary>
		/// SetParameterValues and SetParameterValues1 both take an untyped ArrayList, so the
		/// element type each expects is not enforced at compile time.
		/// </summary>
		bool SetParameterValues(System.Collections.ArrayList parChangedParameters);
		bool SetParameterValues1(System.Collections.ArrayList parChangedParameters);

		string GetParameterValue(string parSectionName,string parParameterName);
		/// <summary>
		/// Same purpose as the numbered overload above, but addresses the parameter by section and
		/// parameter name.
		/// </summary>
		bool SetParameterValue(string parSectionName, string parParameterName,string parParameterValue);

		/// <summary>
		/// Dependency numbers run from zero up to this count, passed to GetDependency_Info.
		/// </summary>
		int GetDependencyNumber();
		Dependency_Info GetDependency_Info(int parDependencyNumber);

		//--

		bool WasStarted();

	}

	//
	// Interface from plugin exported to logger;
	// logger will connet it to plugin after start;
	//
	public interface IConfigNotificator
	{
		//
		// After a succesfull upconfiguration, a plugin will receive the following
		// message;
		//
		void pubNewConfigurationEvent(ConfigurationEventArgs  locEvent);
		//
		// Notifies a plugin of a transmission; plugin decides which parameter is directly affected by the upconfig.
		//
		void pubNewSettingsEvent();
	}
}
