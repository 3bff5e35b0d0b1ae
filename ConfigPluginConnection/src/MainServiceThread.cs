using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;

using ConfigPluginTypes;
using CSharpUtils;
using IniParser;
using IniParser.Model;

namespace ControlServer
{
	/// <summary>
	/// The configuration service's own logic. It holds the configuration INI of the current directory
	/// (sections and parameters in file order, numbered from 0), answers RemoteLoggerConfig from it,
	/// writes every change back to the file and then notifies the plug-ins with dlgNewSettings.
	/// A section named G followed by digits (Line01) has the generic section G (Line): each key of G
	/// lists the comma-separated possible values of that parameter, for G itself and for its sections.
	/// </summary>
	public class MainServiceThread
	{
		public static MainServiceThread pubMainServiceThread;

		// never raised: this service installs no new configuration, it only changes settings
		public event dlgNewConfigurationEvent dlgNewConfiguration;
		public event dlgNewSettingsEvent dlgNewSettings;

		private string prvIniFileName;
		private FileIniDataParser prvParser = new FileIniDataParser();
		private IniData prvIniData;
		private string prvConfigurationID;
		private int prvSettingsCounter = 0;
		private bool prvWasStarted = false;
		private object prvLock = new object();
		private EventGuard prvEventGuard = new EventGuard();

		public MainServiceThread()
		{
			prvIniFileName = Path.Combine(Directory.GetCurrentDirectory(), "BelleVelWinService.ini");
			prvParser.Parser.Configuration.AssigmentSpacer = "";
			try
			{
				prvIniData = prvParser.ReadFile(prvIniFileName);
				// a loaded file is one configuration; its changes since the load count as settings
				prvConfigurationID = File.GetLastWriteTime(prvIniFileName).ToString("yyyyMMddHHmmss");
				prvWasStarted = true;
			}
			catch (Exception locEx)
			{
				Trace.WriteLine(prvIniFileName + ": " + locEx.ToString());
			}
			pubMainServiceThread = this;
		}

		public bool pubWasStarted()
		{
			return prvWasStarted;
		}

		public string pubGetConfigurationID()
		{
			return prvConfigurationID;
		}

		public string pubGetSettingsID()
		{
			return prvSettingsCounter.ToString();
		}

		public int pubGetSectionNumber()
		{
			return prvIniData.Sections.Count;
		}

		public SectionInfo pubGetSectionInfo(int parSectionNumber)
		{
			return prvMakeSectionInfo(prvFindSection(parSectionNumber));
		}

		public SectionInfo pubGetSectionInfoByName(string parSectionName)
		{
			return prvMakeSectionInfo(prvFindSection(parSectionName));
		}

		public Parameter_Info pubGetParameterInfo(int parSectionNumber, int parParameterNumber)
		{
			lock (prvLock)
			{
				SectionData locSection = prvFindSection(parSectionNumber);
				return prvMakeParameterInfo(locSection, prvFindKey(locSection, parParameterNumber));
			}
		}

		public Parameter_Info pubGetParameterInfoByName(string parSectionName, string parParameterName)
		{
			lock (prvLock)
			{
				SectionData locSection = prvFindSection(parSectionName);
				return prvMakeParameterInfo(locSection, prvFindKey(locSection, parParameterName));
			}
		}

		/// <summary>
		/// Null for an unknown section or parameter.
		/// </summary>
		public string pubGetParameterValue(string parSectionName, string parParameterName)
		{
			lock (prvLock)
			{
				KeyData locKey = prvFindKey(prvFindSection(parSectionName), parParameterName);
				return locKey == null ? null : locKey.Value;
			}
		}

		public bool pubSetParameterValue(int parSectionNumber, int parParameterNumber, string parValue)
		{
			ArrayList locValues = new ArrayList();
			locValues.Add(new Parameter_Value(parSectionNumber, parParameterNumber, parValue));
			return pubSetParameterValues(locValues);
		}

		public bool pubSetParameterValue(string parSectionName, string parParameterName, string parParameterValue)
		{
			ArrayList locValues = new ArrayList();
			locValues.Add(new Parameter_Value1(parSectionName, parParameterName, parParameterValue));
			return pubSetParameterValues1(locValues);
		}

		/// <summary>
		/// Takes Parameter_Value items (by number); see pubSetParameterValues1.
		/// </summary>
		public bool pubSetParameterValues(ArrayList parChangedParameters)
		{
			ArrayList locValues = new ArrayList();
			lock (prvLock)
			{
				foreach (Parameter_Value locValue in parChangedParameters)
				{
					SectionData locSection = prvFindSection(locValue.pubSectionCount);
					KeyData locKey = prvFindKey(locSection, locValue.pubParameterCount);
					locValues.Add(new Parameter_Value1(locSection == null ? null : locSection.SectionName, locKey == null ? null : locKey.KeyName, locValue.pubParameterValue));
				}
			}
			return pubSetParameterValues1(locValues);
		}

		/// <summary>
		/// Takes Parameter_Value1 items (by name). Every known parameter gets its value (as its
		/// Parameter_Info.pubValidate returns it); unknown ones are skipped and make the result false.
		/// The file is written and the plug-ins are notified once, if anything was set.
		/// </summary>
		public bool pubSetParameterValues1(ArrayList parChangedParameters)
		{
			bool locResult = true;
			bool locChanged = false;
			lock (prvLock)
			{
				foreach (Parameter_Value1 locValue in parChangedParameters)
				{
					SectionData locSection = prvFindSection(locValue.pubSectionName);
					KeyData locKey = prvFindKey(locSection, locValue.pubParameterName);
					if (locKey == null)
					{
						locResult = false;
						continue;
					}
					locKey.Value = prvMakeParameterInfo(locSection, locKey).pubValidate(locValue.pubParameterValue);
					locChanged = true;
				}
				if (locChanged)
				{
					prvParser.WriteFile(prvIniFileName, prvIniData, new UTF8Encoding(false));
					prvSettingsCounter++;
				}
			}
			// outside the lock: the plug-ins read the configuration again while they are notified
			if (locChanged)
			{
				prvRaiseNewSettings();
			}
			return locResult;
		}

		public int pubGetDependencyNumber()
		{
			return prvGetDependencies().Count;
		}

		public Dependency_Info pubGetDependency_Info(int parDependencyNumber)
		{
			ArrayList locDependencies = prvGetDependencies();
			if (parDependencyNumber < 0 || parDependencyNumber >= locDependencies.Count)
				return null;
			return (Dependency_Info)locDependencies[parDependencyNumber];
		}

		/// <summary>
		/// A parameter whose value is the name of a parameter of another section depends on that
		/// parameter (a line's StoragePath=StoragePath1 on StoragePath1 of [system]).
		/// </summary>
		private ArrayList prvGetDependencies()
		{
			ArrayList locDependencies = new ArrayList();
			lock (prvLock)
			{
				foreach (SectionData locSection in prvIniData.Sections)
				{
					foreach (KeyData locKey in locSection.Keys)
					{
						foreach (SectionData locOther in prvIniData.Sections)
						{
							KeyData locOtherKey = prvFindKey(locOther, locKey.Value);
							if (locOther == locSection || locOtherKey == null)
								continue;
							Dependency_Info locInfo = new Dependency_Info();
							locInfo.pubSectionName = locSection.SectionName;
							locInfo.pubParameterName = locKey.KeyName;
							locInfo.pubDependencyName = locOtherKey.KeyName;
							locInfo.pubDependencyValue = locOtherKey.Value;
							Parameter_FullName locFullName = new Parameter_FullName();
							locFullName.pubSectionName = locOther.SectionName;
							locFullName.pubParameterName = locOtherKey.KeyName;
							locInfo.pubParameterList.Add(locFullName);
							locDependencies.Add(locInfo);
						}
					}
				}
			}
			return locDependencies;
		}

		/// <summary>
		/// One dead subscriber (a plug-in whose program has gone) is dropped; the others are still called.
		/// </summary>
		private void prvRaiseNewSettings()
		{
			dlgNewSettingsEvent locHandlers = dlgNewSettings;
			if (locHandlers == null)
				return;
			prvEventGuard.checkedEventCall(locHandlers.GetInvocationList(),
				delegate(Delegate parHandler) { ((dlgNewSettingsEvent)parHandler)(); },
				delegate(Delegate parHandler) { dlgNewSettings -= (dlgNewSettingsEvent)parHandler; });
		}

		private SectionData prvFindSection(int parSectionNumber)
		{
			int locCounter = 0;
			foreach (SectionData locSection in prvIniData.Sections)
			{
				if (locCounter++ == parSectionNumber)
					return locSection;
			}
			return null;
		}

		private SectionData prvFindSection(string parSectionName)
		{
			foreach (SectionData locSection in prvIniData.Sections)
			{
				if (locSection.SectionName == parSectionName)
					return locSection;
			}
			return null;
		}

		private KeyData prvFindKey(SectionData parSection, int parParameterNumber)
		{
			int locCounter = 0;
			if (parSection != null)
			{
				foreach (KeyData locKey in parSection.Keys)
				{
					if (locCounter++ == parParameterNumber)
						return locKey;
				}
			}
			return null;
		}

		private KeyData prvFindKey(SectionData parSection, string parParameterName)
		{
			if (parSection != null)
			{
				foreach (KeyData locKey in parSection.Keys)
				{
					if (locKey.KeyName == parParameterName)
						return locKey;
				}
			}
			return null;
		}

		/// <summary>
		/// The generic section of Line01 is Line, if there is a section Line; null for other names.
		/// </summary>
		private string prvGetGenericSectionName(string parSectionName)
		{
			string locName = parSectionName.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			if (locName != parSectionName && prvFindSection(locName) != null)
				return locName;
			return null;
		}

		private SectionInfo prvMakeSectionInfo(SectionData parSection)
		{
			if (parSection == null)
				return null;
			SectionInfo locInfo = new SectionInfo();
			locInfo.pubSectionName = parSection.SectionName;
			locInfo.pubParameterNumber = parSection.Keys.Count;
			return locInfo;
		}

		/// <summary>
		/// A value that is an integer in the file makes an "int" parameter (pubValidate normalizes the
		/// new value), any other a "string" one. Null for an unknown section or parameter.
		/// </summary>
		private Parameter_Info prvMakeParameterInfo(SectionData parSection, KeyData parKey)
		{
			if (parKey == null)
				return null;
			Parameter_Info locInfo = new Parameter_Info();
			int locInteger;
			locInfo.pubParameterName = parKey.KeyName;
			locInfo.pubParameterAlias = parKey.KeyName;
			locInfo.pubParameterValue = parKey.Value;
			locInfo.pubParameterType = int.TryParse(parKey.Value, out locInteger) ? "int" : "string";

			string locGenericName = prvGetGenericSectionName(parSection.SectionName);
			foreach (SectionData locSection in prvIniData.Sections)
			{
				if (locGenericName == null && prvGetGenericSectionName(locSection.SectionName) == parSection.SectionName)
					locGenericName = parSection.SectionName;
			}
			KeyData locGenericKey = locGenericName == null ? null : prvFindKey(prvFindSection(locGenericName), parKey.KeyName);
			if (locGenericKey != null)
				locInfo.pubParameterPossibleValue.AddRange(locGenericKey.Value.Split(','));
			return locInfo;
		}
	}
}
