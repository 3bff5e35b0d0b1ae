/*
 * Tests the logger side from the INI file to the plug-in's meters. Each service test writes an INI
 * into a fresh current folder, builds a LoggerServerHandler over it and publishes LoggerReflection
 * once under its URI. Tests then read the line layout and level events through a proxy, or connect
 * LoggerPlugin's CPlugin to both logger and configuration services and inspect private meter
 * fields by reflection. Edits raised on meters are checked in the configuration file through
 * ConfigurationTests helpers. Pump waits by processing window messages. The remaining tests cover
 * LoggerConfigKeeper snapshots and their comparison, mode-name mapping, and CControl with indices
 * outside its layout.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using LoggerPlugin;
using LoggerPluginConnection;
using LoggerPluginTypes;
using VuMeterLibrary;
using Xunit;

namespace WellavexTests
{
	/// <summary>
	/// The logger: LoggerServerHandler over the logger stand-in (found by its ProgId beside the tests),
	/// LoggerReflection published on the loopback channel at its real object URI, LoggerPlugin.CPlugin
	/// connected to it by LoggerPluginConnection and to the configuration service by ConfigPluginConnection.
	/// </summary>
	public class LoggerTests
	{
		/// <summary>
		/// Two channels: Line01 and Line02 are on channel 1 and Line03 is on channel 2, marked not
		/// available. Tests count channels and lines from 0, so Line02 is (0,1). The meter scale
		/// runs from -60 over 60 dB, up to 0.
		/// </summary>
		private const string Ini =
			"[system]\nUseRelativeMinFreeSpace=no\nMinDiskFreeSpace=100\nStoragePath1=Storage1\n" +
			"[logger]\nModel=Test logger\nVuLevelMin=-60\nVuLevelRange=60\nGreenVuLevel=-20\nYellowVuLevel=-6\nVuLevelPrecision=0.0\n" +
			"[Line]\nMode=continuous,vox,disable,not available\n" +
			"[Line01]\nChannel=1\nChannelName=Line 1\nMode=continuous\nMaxMegaBytes=500\nTriggerLevel=-30\nStoragePath=StoragePath1\n" +
			"[Line02]\nChannel=1\nChannelName=Line 2\nMode=vox\nMaxMegaBytes=300\nTriggerLevel=-25\nStoragePath=StoragePath1\n" +
			"[Line03]\nChannel=2\nChannelName=Line 3\nMode=not available\nMaxMegaBytes=200\nTriggerLevel=-30\nStoragePath=StoragePath1\n";

		/// <summary>Keeps the last level event of the first line.</summary>
		public class LevelSink : MarshalByRefObject
		{
			/// <summary>
			/// volatile because remoting threads write it and the test thread reads it.
			/// </summary>
			public volatile LevelEventArgs pubLast;
			public void pubLevelEvent(LevelEventArgs locEvent)
			{
				if (locEvent.pubChannelNumber == 0 && locEvent.pubLineNumber == 0)
					pubLast = locEvent;
			}
		}

		/// <summary>
		/// The class is shared by all tests in the process, so LoggerReflection is published under
		/// its URI only once.
		/// </summary>
		private static bool prvPublished = false;

		/// <summary>Writes the INI into parDir, creates the handler over it and publishes LoggerReflection once.</summary>
		private static LoggerServerHandler StartLogger(string parDir, string parIni)
		{
			// The INI is written before the handler is created, so each new handler sees the file
			// as just written; this is how a cut INI later changes what is served.
			File.WriteAllText(Path.Combine(parDir, "BelleVelWinService.ini"), parIni);
			LoggerServerHandler locHandler = new LoggerServerHandler();
			// The type lock guards the check and set of the static flag.
			lock (typeof(LoggerTests))
			{
				if (!prvPublished)
					RemotingServices.Marshal(new LoggerReflection(), "BraneNo/LoggerReflection");
				prvPublished = true;
			}
			return locHandler;
		}

		/// <summary>
		/// Polls for at most 10 s, running window messages and sleeping 20 ms between checks; false
		/// on timeout lets the assert fail instead of hanging.
		/// </summary>
		private static bool Pump(Func<bool> parCondition)
		{
			DateTime locEnd = DateTime.Now.AddSeconds(10);
			while (!parCondition())
			{
				if (DateTime.Now > locEnd)
					return false;
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		private static LineViewData[][] Lines(Control parControl)
		{
			// CControl's private "lines" field, indexed by channel and then by line.
			return (LineViewData[][])typeof(CControl).GetField("lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parControl);
		}

		private static object Field(VuMeter parMeter, string parName)
		{
			return typeof(VuMeter).GetField(parName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parMeter);
		}

		/// <summary>Raises a meter's event as its mouse and keyboard handling would.</summary>
		private static void Raise(VuMeter parMeter, string parEvent, params object[] parArgs)
		{
			((Delegate)Field(parMeter, parEvent)).DynamicInvoke(parArgs);
		}

		[Fact]
		public void HandlerServesTheIniLinesOverTcpAndRelaysLevels()
		{
			TempFolder.Run(dir =>
			{
				LoggerServerHandler locHandler = StartLogger(dir, Ini);
				LoggerReflection locLogger = (LoggerReflection)Activator.GetObject(typeof(LoggerReflection), Loopback.Url + "/BraneNo/LoggerReflection");
				LevelSink locSink = new LevelSink();
				locLogger.dlgLevel += new dlgLevelEvent(locSink.pubLevelEvent);
				locLogger.pubStartMonitoring();
				locHandler.pubStartServer();
				try
				{
					// The layout as read from the INI: 2 channels, 3 lines in all, one line on
					// channel index 1.
					Assert.Equal(2, locLogger.pubGetChannelsNumber());
					Assert.Equal(3, locLogger.pubGetWholeLinesNumber());
					Assert.Equal(1, locLogger.pubGetLinesNumber(1));
					Assert.Equal("Line 2", locLogger.pubGetLineName(0, 1));
					Assert.Equal("not available", locLogger.pubGetVoxMode(1, 0));
					Assert.Equal(-25, locLogger.pubGetTrigerLevel(0, 1));
					// Whole-line index 2 is Line03; its StoragePath1 is "Storage1", resolved under
					// the test folder.
					Assert.Equal(Path.Combine(dir, "Storage1", "Line03"), locLogger.pubGetLocalPath(2));
					Assert.Equal("Test logger", locLogger.pubGetLoggerModel());

					// the first line is continuous: it records; its level is inside the INI's scale
					Assert.True(Pump(() => locSink.pubLast != null));
					LevelEventArgs locLast = locSink.pubLast;
					// Line01 is continuous, so recording is enabled.
					Assert.Equal(1, locLast.pubEnableRecord);
					Assert.InRange(locLast.pubDBmLevel, -60.0, 0.0);
					// the record level is the logger's own, here the dBm level rounded
					Assert.Equal((int)Math.Round(locLast.pubDBmLevel), locLast.pubLevel);
				}
				finally
				{
					locLogger.pubStopMonitoring();
					locLogger.dlgLevel -= new dlgLevelEvent(locSink.pubLevelEvent);
					locHandler.pubStopServer();
				}
			});
		}

		[Fact]
		public void PluginShowsTheLinesFollowsTheEventsAndWritesChangesToTheConfiguration()
		{
			TempFolder.Run(dir =>
			{
				ConfigurationTests.StartConfigurationService(dir, Ini);
				LoggerServerHandler locHandler = StartLogger(dir, Ini);
				locHandler.pubStartServer();
				CPlugin locPlugin = new CPlugin();
				// No control exists before the plug-in is connected.
				Assert.Null(locPlugin.GetControl());

				LoggerPluginConnection.LoggerPluginConnection locConnection = new LoggerPluginConnection.LoggerPluginConnection();
				locConnection.pubAttachToPlugin(locPlugin);
				locConnection.pubConnectToLoggerServer(Loopback.Url);
				ConfigPluginConnection.ConfigPluginConnection locConfig = new ConfigPluginConnection.ConfigPluginConnection();
				locConfig.pubAttachToPlugin(locPlugin);
				locConfig.pubConnectToLoggerServer(Loopback.Url);
				Form locForm = new Form();
				try
				{
					Control locControl = locPlugin.GetControl();
					locForm.Controls.Add(locControl);
					locForm.Show();
					Assert.NotNull(locPlugin.GetMenu());

					LineViewData[][] locLines = Lines(locControl);
					// Two channels, two lines on the first; Line02's mode "vox" is shown in its
					// short form "VOX", and Line03 is marked not available.
					Assert.Equal(2, locLines.Length);
					Assert.Equal(2, locLines[0].Length);
					Assert.Equal("Line 2", Field(locLines[0][1].meter, "prvLineName"));
					Assert.Equal("VOX", Field(locLines[0][1].meter, "prvLineMode"));
					Assert.False(locLines[1][0].avail);

					// a level event moves the meter
					VuMeter locMeter = locLines[0][0].meter;
					// The first level is taken, then the test waits until a level event changes
					// it.
					float locFirst = (float)Field(locMeter, "prvdBmLevel");
					Assert.True(Pump(() => (float)Field(locMeter, "prvdBmLevel") != locFirst));

					// changes on the meters go to the configuration, and come back from the logger
					Raise(locLines[0][1].meter, "pubTriggerLevelHandler", 1, -12.4f);
					Raise(locLines[0][0].meter, "pubLineModeHandler", 0, "VOX");
					Raise(locLines[0][0].meter, "pubLineNameHandler", 0, "Desk");
					Assert.Equal("-12", ConfigurationTests.FileValue(dir, "Line02", "TriggerLevel"));
					Assert.Equal("vox", ConfigurationTests.FileValue(dir, "Line01", "Mode"));
					Assert.Equal("Desk", ConfigurationTests.FileValue(dir, "Line01", "ChannelName"));
					// (a snapshot read before the logger saw the change is mended by the next CheckControl, as FormMain's timer does)
					Assert.True(Pump(() =>
					{
						// CheckControl refreshes the meters from the logger on each try until all
						// three edits show.
						locPlugin.CheckControl();
						return (float)Field(locLines[0][1].meter, "prvTriggerLevel") == -12f
							&& (string)Field(locLines[0][0].meter, "prvLineMode") == "VOX"
							&& (string)Field(locLines[0][0].meter, "prvLineName") == "Desk";
					}));
				}
				finally
				{
					// The form and its control are disposed before both connections are closed.
					locForm.Dispose();
					locConnection.pubDisconnectFromLoggerServer();
					locConfig.pubDisconnectFromLoggerServer();
					locHandler.pubStopServer();
				}
			});
		}

		[Fact]
		public void KeeperSnapshotNeedsAllInterfacesAndLinesHidesNotAvailableLines()
		{
			TempFolder.Run(dir =>
			{
				LoggerConfigKeeper locKeeper = new LoggerConfigKeeper();
				// An empty keeper gives no config and no status.
				Assert.Null(locKeeper.ExtractConfig());
				Assert.Null(locKeeper.ExtractStatus());

				ConfigurationTests.StartConfigurationService(dir, Ini);
				StartLogger(dir, Ini);
				locKeeper.SetCommonConfig(new LoggerReflection());
				locKeeper.SetLineReflection(new LoggerReflection());
				// Common config and line reflection alone are not enough; a config snapshot also
				// needs the logger config.
				Assert.Null(locKeeper.ExtractConfig());
				locKeeper.SetLoggerConfig(new ConfigPluginConnection.RemoteLoggerConfig());

				LoggerConfigKeeper.ConfigSnapshot locSnapshot = locKeeper.ExtractConfig();
				Assert.True(locSnapshot.lines[0][0].isVisible);
				Assert.False(locSnapshot.lines[1][0].isVisible);
				// The INI's mode list in short form: continuous→CNT, vox→VOX, disable→OFF, not
				// available→N/A.
				Assert.Equal(new[] { "CNT", "VOX", "OFF", "N/A" }, locSnapshot.lines[0][0].allRecordingModes);
				Assert.Equal("Test logger", locKeeper.ExtractStatus().loggerModel);

				// an INI without lines gives no snapshot
				StartLogger(dir, Ini.Substring(0, Ini.IndexOf("[Line01]")));
				Assert.Null(locKeeper.ExtractConfig());
			});
		}

		[Fact]
		public void OnlyLayoutAndScaleChangesAreSignificant()
		{
			// Builds a snapshot with the given number of lines per channel and the given minimum
			// level; line data stays default.
			Func<int[], float, LoggerConfigKeeper.ConfigSnapshot> locMake = (parCounts, parMin) =>
			{
				LoggerConfigKeeper.ConfigSnapshot locSnapshot = new LoggerConfigKeeper.ConfigSnapshot();
				locSnapshot.lines = new LoggerConfigKeeper.ConfigSnapshot.LineData[parCounts.Length][];
				for (int i = 0; i < parCounts.Length; i++)
					locSnapshot.lines[i] = new LoggerConfigKeeper.ConfigSnapshot.LineData[parCounts[i]];
				locSnapshot.minLevel = parMin;
				locSnapshot.levelPrecision = "0.0";
				return locSnapshot;
			};
			LoggerConfigKeeper.ConfigSnapshot locOld = locMake(new[] { 2, 1 }, -60);
			LoggerConfigKeeper.ConfigSnapshot locNone = null;
			LoggerConfigKeeper.ConfigSnapshot locRenamed = locMake(new[] { 2, 1 }, -60);
			locRenamed.lines[0][0].name = "other";

			// A missing earlier snapshot counts as a change; a renamed line does not; a different
			// line count per channel, a missing channel or a moved minimum level (-50 against -60)
			// does.
			Assert.True(locOld.IsSignificantlyChangedSince(ref locNone));
			Assert.False(locRenamed.IsSignificantlyChangedSince(ref locOld));
			Assert.True(locMake(new[] { 2, 2 }, -60).IsSignificantlyChangedSince(ref locOld));
			Assert.True(locMake(new[] { 2 }, -60).IsSignificantlyChangedSince(ref locOld));
			Assert.True(locMake(new[] { 2, 1 }, -50).IsSignificantlyChangedSince(ref locOld));
		}

		[Fact]
		public void ModeNamesCollapseAndExpand()
		{
			// Short and long names are accepted in any case; an unknown name collapses to "???".
			Assert.Equal("CNT", Utils.CollapseLineRecordingMode("Continuous"));
			Assert.Equal("CNT", Utils.CollapseLineRecordingMode("cnt"));
			Assert.Equal("OFF", Utils.CollapseLineRecordingMode("disable"));
			Assert.Equal("N/A", Utils.CollapseLineRecordingMode("not available"));
			Assert.Equal("???", Utils.CollapseLineRecordingMode("sometimes"));
			Assert.Equal("continuous", Utils.ExpandLineRecordingMode("cnt"));
			Assert.Equal("disable", Utils.ExpandLineRecordingMode("OFF"));
			Assert.Equal("not available", Utils.ExpandLineRecordingMode("N/A"));
			// Expanding null gives an empty string, and expanding "???" gives null.
			Assert.Equal("", Utils.ExpandLineRecordingMode(null));
			Assert.Null(Utils.ExpandLineRecordingMode("???"));
		}

		[Fact]
		public void ControlIgnoresLinesOutsideItsLayout()
		{
			using (CControl locControl = new CControl())
			{
				// Before SetChannels there are no meters, and setting a name must not throw.
				Assert.Null(Record.Exception(() => locControl.SetLineName(0, 0, "none yet")));
				// the views switch before there are any meters
				Assert.Null(Record.Exception(() =>
				{
					locControl.SetViewMode(CControl.ViewMode.Lines);
					locControl.SetLinesViewMode(CControl.LinesViewMode.SinglePage);
				}));
				// One channel with one line.
				locControl.SetChannels(new[] { 1 });
				// a meter's changes raise nothing while no one has subscribed
				Assert.Null(Record.Exception(() => Raise(Lines(locControl)[0][0].meter, "pubLineNameHandler", 0, "Desk")));
				Assert.Null(Record.Exception(() =>
				{
					locControl.SetLineLevel(1, 0, -10);
					locControl.SetLineTriggerLevel(0, 1, -10);
					locControl.SetLineVisibility(0, 3, false);
				}));
				// An index inside the layout still updates the meter.
				locControl.SetLineName(0, 0, "kept");
				Assert.Equal("kept", Field(Lines(locControl)[0][0].meter, "prvLineName"));
			}
		}
	}
}
