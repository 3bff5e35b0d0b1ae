/*
 * Server-side object that remoting clients reach through a proxy, because it derives from
 * MarshalByRefObject, so each call runs in the service process. Apart from WasStarted, every
 * member forwards straight to the singleton MainServiceThread.pubMainServiceThread and returns its
 * result unchanged. The two notificator methods add or remove a subscriber's handlers on that
 * thread's configuration and settings events, so the service can call back into the subscriber
 * when either changes.
 */
using System;
using System.Collections;

using ConfigPluginTypes;
using ControlServer;

namespace ConfigPluginConnection
{
	public class RemoteLoggerConfig : MarshalByRefObject, ILoggerConfig
	{
		public void SetConfigNotificator (IConfigNotificator parIConfigNotificator)
		{
			// Each call adds one handler per event, so subscribing the same notificator twice
			// makes it receive every event twice until it is removed twice.
			MainServiceThread.pubMainServiceThread.dlgNewConfiguration += new dlgNewConfigurationEvent (parIConfigNotificator.pubNewConfigurationEvent);
			MainServiceThread.pubMainServiceThread.dlgNewSettings += new dlgNewSettingsEvent (parIConfigNotificator.pubNewSettingsEvent);
		}

		public void ResetConfigNotificator (IConfigNotificator parIConfigNotificator)
		{
			// Removal with freshly built delegates works because delegates compare equal when
			// target and method match; removing a handler that was never added leaves the event
			// unchanged.
			MainServiceThread.pubMainServiceThread.dlgNewConfiguration -= new dlgNewConfigurationEvent (parIConfigNotificator.pubNewConfigurationEvent);
			MainServiceThread.pubMainServiceThread.dlgNewSettings -= new dlgNewSettingsEvent (parIConfigNotificator.pubNewSettingsEvent);
		}

		public string GetConfigurationID ()
		{
			return MainServiceThread.pubMainServiceThread.pubGetConfigurationID ();
		}

		public string GetSettingsID ()
		{
			return MainServiceThread.pubMainServiceThread.pubGetSettingsID ();
		}

		public int GetSectionNumber ()
		{
			return MainServiceThread.pubMainServiceThread.pubGetSectionNumber ();
		}

		public ConfigPluginTypes.SectionInfo GetSectionInfo (int parSectionNumber)
		{
			return MainServiceThread.pubMainServiceThread.pubGetSectionInfo (parSectionNumber);
		}

		public ConfigPluginTypes.SectionInfo GetSectionInfoByName (string parSectionName)
		{
			return MainServiceThread.pubMainServiceThread.pubGetSectionInfoByName (parSectionName);
		}

		public ConfigPluginTypes.Parameter_Info GetParameter_Info (int parSectionNumber, int parParameterNumber)
		{
			return MainServiceThread.pubMainServiceThread.pubGetParameterInfo (parSectionNumber, parParameterNumber);
		}

		public ConfigPluginTypes.Parameter_Info GetParameter_InfoByName (string parSectionName, string parParameterName)
		{
			return MainServiceThread.pubMainServiceThread.pubGetParameterInfoByName (parSectionName, parParameterName);
		}

		public bool SetParameterValue (int parSectionNumber, int parParameterNumber, string parValue)
		{
			return MainServiceThread.pubMainServiceThread.pubSetParameterValue (parSectionNumber, parParameterNumber, parValue);
		}

		public bool SetParameterValues (ArrayList parChangedParameters)
		{
			return MainServiceThread.pubMainServiceThread.pubSetParameterValues (parChangedParameters);
		}

		public bool SetParameterValues1 (ArrayList parChangedParameters)
		{
			return MainServiceThread.pubMainServiceThread.pubSetParameterValues1(parChangedParameters);
		}

		public string GetParameterValue (string parSectionName, string parParameterName)
		{
			return MainServiceThread.pubMainServiceThread.pubGetParameterValue (parSectionName, parParameterName);
		}

		/// <summary>
		/// Name-based overload of the number-based SetParameterValue above.
		/// </summary>
		public bool SetParameterValue (string parSectionName, string parParameterName, string parParameterValue)
		{
			return MainServiceThread.pubMainServiceThread.pubSetParameterValue (parSectionName, parParameterName, parParameterValue);
		}

		public int GetDependencyNumber ()
		{
			return MainServiceThread.pubMainServiceThread.pubGetDependencyNumber ();
		}

		public Dependency_Info GetDependency_Info (int parDependencyNumber)
		{
			return MainServiceThread.pubMainServiceThread.pubGetDependency_Info (parDependencyNumber);
		}

		/// <summary>
		/// Any exception from reaching the service thread or from its check is reported as false,
		/// which ConfigPluginConnection treats as the service not running and so refuses the
		/// connection.
		/// </summary>
		public bool WasStarted ()
		{
			try
			{
				return MainServiceThread.pubMainServiceThread.pubWasStarted ();
			}
			catch
			{
				return false;
			}
		}
	}
}
