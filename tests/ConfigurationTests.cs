/*
 * Exercises the configuration service over remoting. StartConfigurationService writes an INI into
 * the test folder, publishes RemoteLoggerConfig once per run and starts MainServiceThread. Connect
 * then attaches plug-ins to a ConfigPluginConnection and connects it to Loopback.Url, after which
 * each plug-in holds an ILoggerConfig. The tests set values by name, by index or in batches, and
 * check three things: the value read back, the file on disk through FileValue, and how many times
 * each subscriber's pubNewSettingsEvent ran. They also cover unknown names, failing subscribers
 * and connections that fail.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Common;
using ConfigPluginTypes;
using ControlServer;
using IniParser;
using Xunit;

namespace WellavexTests
{
	/// <summary>
	/// The configuration service (MainServiceThread behind RemoteLoggerConfig, published on the loopback
	/// channel at its real object URI over a temporary INI), reached as ConfApp does: through
	/// ConfigPluginConnection attached to plug-ins.
	/// </summary>
	public class ConfigurationTests
	{
		/// <summary>
		/// Four sections in this order: system, Line, Line01, Line02. The index tests rely on it:
		/// section 2 is Line01, and its parameter 1 is Mode. The ConfigPlugin list has 2+1+4+4 = 11
		/// rows, and row 9 is Line02's MaxMegaBytes.
		/// </summary>
		private const string Ini =
			"[system]\nUseRelativeMinFreeSpace=no\nStoragePath1=Storage1\n" +
			"[Line]\nMode=continuous,vox,not available\n" +
			"[Line01]\nChannelName=Line 1\nMode=continuous\nMaxMegaBytes=500\nStoragePath=StoragePath1\n" +
			"[Line02]\nChannelName=Line 2\nMode=vox\nMaxMegaBytes=300\nStoragePath=StoragePath1\n";

		/// <summary>A plug-in that asks for ConfigPluginConnection, as PurgePlugin and LoggerPlugin do.</summary>
		public class RecordingPlugin : MarshalByRefObject, IPlugin, IConfigPluginControl, IConfigNotificator
		{
			public string pubCaption;
			/// <summary>
			/// Set by the connection through pubSetLoggerConfigInterface; stays null if no
			/// connection succeeds.
			/// </summary>
			public ILoggerConfig pubLoggerConfig;
			/// <summary>
			/// Counts each completed pubNewSettingsEvent, one per successful set call.
			/// </summary>
			public int pubNotifications;
			/// <summary>
			/// Makes the next notification throw RemotingException, as a remote plug-in that has
			/// gone away would.
			/// </summary>
			public bool pubFail;
			public RecordingPlugin(string parCaption) { pubCaption = parCaption; }
			public void pubSetLoggerConfigInterface(ILoggerConfig parILoggerConfig) { pubLoggerConfig = parILoggerConfig; }
			public void pubCheckConfiguration() { }
			public void pubNewConfigurationEvent(ConfigurationEventArgs locEvent) { }
			public void pubNewSettingsEvent()
			{
				if (pubFail) throw new RemotingException("plug-in gone");
				pubNotifications++;
			}
			public Control GetControl() { return null; }
			public string GetCaption() { return pubCaption; }
			public Icon GetIcon() { return null; }
			public MenuItem[] GetMenu() { return null; }
			public void ReleasePlugin() { }
			/// <summary>
			/// Asks only for ConfigPluginConnection, so only that connection hands it an interface.
			/// </summary>
			public bool NeedThisConnection(string parConnectionName) { return parConnectionName == "ConfigPluginConnection"; }
			public void CheckControl() { }
			public string GetVersion() { return "test"; }
			public void Connected(string parConnectionName) { }
		}

		/// <summary>
		/// Guards against registering the same URI a second time.
		/// </summary>
		private static bool prvPublished = false;

		/// <summary>
		/// Starts the configuration service over the given INI text in parDir and publishes
		/// RemoteLoggerConfig on Loopback.Url (once per test run: a URI is registered only once).
		/// Other test classes that need the configuration service call this too.
		/// </summary>
		public static void StartConfigurationService(string parDir, string parIni)
		{
			// Locked on the type so concurrent callers from other test classes register only once.
			lock (typeof(ConfigurationTests))
			{
				if (!prvPublished)
					RemotingConfiguration.RegisterWellKnownServiceType(typeof(ConfigPluginConnection.RemoteLoggerConfig), "BelleVel/RemoteLoggerConfig", WellKnownObjectMode.Singleton);
				prvPublished = true;
			}
			// The INI is written before the service starts; the last test shows that a service
			// started without it refuses connections.
			File.WriteAllText(Path.Combine(parDir, "BelleVelWinService.ini"), parIni);
			new MainServiceThread();
		}

		private static void Start(string parDir)
		{
			StartConfigurationService(parDir, Ini);
		}

		private static ConfigPluginConnection.ConfigPluginConnection Connect(params IPlugin[] parPlugins)
		{
			ConfigPluginConnection.ConfigPluginConnection locConnection = new ConfigPluginConnection.ConfigPluginConnection();
			// Plug-ins are attached before connecting, and each is checked for an interface
			// afterwards.
			foreach (IPlugin locPlugin in parPlugins)
				locConnection.pubAttachToPlugin(locPlugin);
			locConnection.pubConnectToLoggerServer(Loopback.Url);
			return locConnection;
		}

		/// <summary>A value as the INI file in parDir holds it.</summary>
		internal static string FileValue(string parDir, string parSection, string parParameter)
		{
			// Parses the file again on every call, so it shows what was written to disk rather
			// than any copy held in memory.
			return new FileIniDataParser().ReadFile(Path.Combine(parDir, "BelleVelWinService.ini"))[parSection][parParameter];
		}

		[Fact]
		public void ValueSetByNameIsReadBackNotifiedAndKeptInTheFile()
		{
			TempFolder.Run(dir =>
			{
				Start(dir);
				RecordingPlugin locPlugin = new RecordingPlugin("Purge");
				Connect(locPlugin);
				ILoggerConfig locConfig = locPlugin.pubLoggerConfig;

				Assert.True(locConfig.SetParameterValue("Line02", "MaxMegaBytes", "250"));
				Assert.Equal("250", locConfig.GetParameterValue("Line02", "MaxMegaBytes"));
				// One set call gives exactly one notification.
				Assert.Equal(1, locPlugin.pubNotifications);
				Assert.Equal("250", FileValue(dir, "Line02", "MaxMegaBytes"));
				Assert.Equal("Line 2", FileValue(dir, "Line02", "ChannelName"));
				// the generic [Line] section gives the possible modes, for itself and for its lines
				Assert.Equal(new object[] { "continuous", "vox", "not available" }, locConfig.GetParameter_InfoByName("Line", "Mode").pubParameterPossibleValue.ToArray());
				// Line01 takes its three possible modes from the generic [Line] section.
				Assert.Equal(3, locConfig.GetParameter_InfoByName("Line01", "Mode").pubParameterPossibleValue.Count);
			});
		}

		[Fact]
		public void ValueSetByNumberReachesTheNamedParameter()
		{
			TempFolder.Run(dir =>
			{
				Start(dir);
				RecordingPlugin locPlugin = new RecordingPlugin("Purge");
				Connect(locPlugin);
				ILoggerConfig locConfig = locPlugin.pubLoggerConfig;

				Assert.Equal(4, locConfig.GetSectionNumber());
				Assert.Equal("Line01", locConfig.GetSectionInfo(2).pubSectionName);
				Assert.Equal("Mode", locConfig.GetParameter_Info(2, 1).pubParameterName);
				// Section 2, parameter 1 is Line01's Mode, zero-based, with ChannelName at 0.
				Assert.True(locConfig.SetParameterValue(2, 1, "vox"));
				Assert.Equal("vox", locConfig.GetParameterValue("Line01", "Mode"));
				Assert.Equal("vox", FileValue(dir, "Line01", "Mode"));
			});
		}

		[Fact]
		public void SeveralLinesAreSetInOneCallWithOneNotification()
		{
			TempFolder.Run(dir =>
			{
				Start(dir);
				RecordingPlugin locPlugin = new RecordingPlugin("Purge");
				Connect(locPlugin);
				ArrayList locValues = new ArrayList();
				locValues.Add(new Parameter_Value1("Line01", "MaxMegaBytes", "100"));
				locValues.Add(new Parameter_Value1("Line02", "MaxMegaBytes", "60"));

				Assert.True(locPlugin.pubLoggerConfig.SetParameterValues1(locValues));
				// Two values in one batch still give a single notification.
				Assert.Equal(1, locPlugin.pubNotifications);
				Assert.Equal("100", FileValue(dir, "Line01", "MaxMegaBytes"));
				Assert.Equal("60", FileValue(dir, "Line02", "MaxMegaBytes"));
			});
		}

		[Fact]
		public void ConfigPluginListsTheConfigurationAndReadsItAgainAfterANotification()
		{
			TempFolder.Run(dir =>
			{
				Start(dir);
				ConfigPlugin.CPlugin locConfigPlugin = new ConfigPlugin.CPlugin();
				RecordingPlugin locPurge = new RecordingPlugin("Purge");
				Connect(locConfigPlugin, locPurge);
				ListView locList = (ListView)locConfigPlugin.GetControl();
				Assert.Equal(11, locList.Items.Count);
				// Row 9 follows the count worked out at Ini: system rows 0-1, Line row 2, Line01
				// rows 3-6, Line02 rows 7-9.
				Assert.Equal(new[] { "Line02", "MaxMegaBytes", "300" }, Row(locList, 9));

				locPurge.pubLoggerConfig.SetParameterValue("Line02", "MaxMegaBytes", "42");
				// The plug-in reads the configuration again only when CheckControl is called after
				// the notification.
				locConfigPlugin.CheckControl();
				Assert.Equal(new[] { "Line02", "MaxMegaBytes", "42" }, Row(locList, 9));
			});
		}

		private static string[] Row(ListView parList, int parIndex)
		{
			ListViewItem locItem = parList.Items[parIndex];
			return new[] { locItem.SubItems[0].Text, locItem.SubItems[1].Text, locItem.SubItems[2].Text };
		}

		[Fact]
		public void UnknownSectionOrParameterIsRefusedAndTheRestIsSet()
		{
			TempFolder.Run(dir =>
			{
				Start(dir);
				RecordingPlugin locPlugin = new RecordingPlugin("Purge");
				Connect(locPlugin);
				ILoggerConfig locConfig = locPlugin.pubLoggerConfig;

				Assert.Null(locConfig.GetParameter_InfoByName("Line09", "Mode"));
				Assert.Null(locConfig.GetParameter_InfoByName("Line01", "Volume"));
				Assert.Null(locConfig.GetParameterValue("Line09", "Mode"));
				Assert.Null(locConfig.GetSectionInfoByName("Line09"));
				Assert.False(locConfig.SetParameterValue("Line01", "Volume", "3"));
				// Index 9 is past the four sections.
				Assert.False(locConfig.SetParameterValue(9, 0, "3"));
				Assert.Equal(0, locPlugin.pubNotifications);
				// Refused calls leave the file identical, character for character, to the text
				// first written.
				Assert.Equal(Ini, File.ReadAllText(Path.Combine(dir, "BelleVelWinService.ini")));

				ArrayList locValues = new ArrayList();
				locValues.Add(new Parameter_Value1("Line09", "MaxMegaBytes", "100"));
				locValues.Add(new Parameter_Value1("Line02", "MaxMegaBytes", "60"));
				// A batch with one unknown section returns false, yet the known value in it is
				// still written.
				Assert.False(locConfig.SetParameterValues1(locValues));
				Assert.Equal("60", FileValue(dir, "Line02", "MaxMegaBytes"));
			});
		}

		[Fact]
		public void AFailingSubscriberIsDroppedAndTheOthersAreNotified()
		{
			TempFolder.Run(dir =>
			{
				Start(dir);
				RecordingPlugin locGone = new RecordingPlugin("Gone");
				RecordingPlugin locPurge = new RecordingPlugin("Purge");
				Connect(locGone, locPurge);
				locGone.pubFail = true;

				// The failing subscriber throws during this set; the set still succeeds.
				Assert.True(locPurge.pubLoggerConfig.SetParameterValue("system", "UseRelativeMinFreeSpace", "yes"));
				locGone.pubFail = false;
				Assert.True(locPurge.pubLoggerConfig.SetParameterValue("system", "UseRelativeMinFreeSpace", "no"));
				Assert.Equal(2, locPurge.pubNotifications);
				// The failing subscriber is dropped, so it gets no notification even after pubFail
				// is cleared, while Purge gets both.
				Assert.Equal(0, locGone.pubNotifications);
			});
		}

		[Fact]
		public void NoConnectionToAServiceThatIsNotRunningOrHasNoConfiguration()
		{
			TempFolder.Run(dir =>
			{
				RecordingPlugin locPlugin = new RecordingPlugin("Purge");
				ConfigPluginConnection.ConfigPluginConnection locConnection = new ConfigPluginConnection.ConfigPluginConnection();
				locConnection.pubAttachToPlugin(locPlugin);
				// Nothing listens on DeadPort, so connecting throws and the connection check is
				// false.
				Assert.ThrowsAny<Exception>(() => locConnection.pubConnectToLoggerServer("tcp://localhost:" + Loopback.DeadPort));
				Assert.False(locConnection.pubCheckConnection());

				// a service started in a folder without the INI
				new MainServiceThread();
				Assert.ThrowsAny<Exception>(() => locConnection.pubConnectToLoggerServer(Loopback.Url));
				// Neither failed connect gives the plug-in an interface.
				Assert.Null(locPlugin.pubLoggerConfig);
			});
		}
	}
}
