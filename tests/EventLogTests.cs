/*
 * Tests the event-log service and the event plug-in over .NET Remoting against a file-based event
 * log. xUnit builds a new instance for each test, so the constructor runs every time: it points
 * the log at an empty folder, creates the server handler, publishes a LoggerEventLog the first
 * time only, and takes a proxy to it through the loopback URL. Tests write Warning entries with
 * EventLog.WriteEntry and read them back in one of three ways: through the proxy's index and time
 * queries, through the message delegate while monitoring, or through the DataView behind
 * CEventControl's grid. Messages turns either kind of result into one string for comparison.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using EventPlugin;
using EventPluginConnection;
using EventPluginTypes;
using EventServer;
using Xunit;

namespace WellavexTests
{
	/// <summary>
	/// LoggerEventLog published on the loopback channel under its object URI, over a file-based event
	/// log (Mono: MONO_EVENTLOG_TYPE=local:folder, read at each EventLog use) in a fresh folder per test.
	/// </summary>
	public class EventLogTests : IDisposable
	{
		/// <summary>
		/// Static because each test gets a new instance but the URI can be registered only once, so
		/// later instances reuse the object published first.
		/// </summary>
		private static bool prvPublished;
		private ILoggerEventLog prvLog;

		public EventLogTests()
		{
			// Set before any EventLog use, so every test starts on an empty log; that is why four
			// writes leave the current index at 4.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + TempFolder.Create());
			// Only the constructor's work is wanted; the instance is not kept.
			new EventServerHandler();
			if (!prvPublished)
			{
				RemotingServices.Marshal(new LoggerEventLog(), "WellavexEvent/LoggerEventLog");
				prvPublished = true;
			}
			// The proxy sends every call through the loopback channel, even though the object
			// lives in this process.
			prvLog = (ILoggerEventLog)Activator.GetObject(typeof(LoggerEventLog), Loopback.Url + "/WellavexEvent/LoggerEventLog");
		}

		/// <summary>
		/// xUnit calls this after each test, because each test has its own instance.
		/// </summary>
		public void Dispose()
		{
			// Closed here: under Mono the finalizer of a file-based EventLog can throw at process exit.
			WELLAVEXLog.pubWELLAVEXLog.pubEventLog.Dispose();
		}

		/// <summary>
		/// One Warning entry per message, in order, so in a fresh log the n-th message gets index
		/// n.
		/// </summary>
		private static void Write(string parSource, params string[] parMessages)
		{
			foreach (string locMessage in parMessages)
				EventLog.WriteEntry(parSource, locMessage, EventLogEntryType.Warning);
		}

		/// <summary>
		/// Rows from the control's DataView and EventLogEntryInfo objects from the service both
		/// become one space-separated string; an empty input gives "".
		/// </summary>
		private static string Messages(IEnumerable parEntries)
		{
			string locText = "";
			foreach (object locEntry in parEntries)
				locText += (locEntry is DataRowView ? ((DataRowView)locEntry)["Message"] : ((EventLogEntryInfo)locEntry).pubMessage) + " ";
			return locText.Trim();
		}

		[Fact]
		public void NewestEntriesComeOldestFirst()
		{
			Write("BraneNo", "m1", "m2", "m3", "m4");
			// Asking for 3 of 4 entries gives the newest three, m2 to m4, oldest first, so element
			// 2 is the newest entry.
			ArrayList locEntries = prvLog.pubGetEventLogArray(3);
			Assert.Equal("m2 m3 m4", Messages(locEntries));
			EventLogEntryInfo locNewest = (EventLogEntryInfo)locEntries[2];
			Assert.Equal("Warning", locNewest.pubType);
			Assert.Equal("BraneNo", locNewest.pubSource);
			// The current index is the index of the newest entry.
			Assert.Equal(4, prvLog.pubGetCurrentIndex());
		}

		[Fact]
		public void EntriesAfterAnIndexAreTheNewerOnes()
		{
			Write("TorraNix", "m1", "m2", "m3");
			// Starting from 1 returns the entries after index 1; starting from 3, the newest
			// index, returns nothing.
			Assert.Equal("m2 m3", Messages(prvLog.pubGetEventLogArrayStartingFrom(1)));
			Assert.Empty(prvLog.pubGetEventLogArrayStartingFrom(3));
			// nothing newer keeps the current index where it is
			Assert.Equal(3, prvLog.pubGetCurrentIndex());
			// An index no longer in the log gives the whole log.
			Assert.Equal("m1 m2 m3", Messages(prvLog.pubGetEventLogArrayStartingFrom(99)));
		}

		[Fact]
		public void EntriesInATimeRange()
		{
			// The extra second before the first write allows for clock resolution, so "early" is
			// inside the range.
			DateTime locStart = DateTime.Now.AddSeconds(-1);
			Write("BraneNo", "early");
			// The 50 ms sleeps on both sides of locMiddle put the range boundary between the two
			// entries.
			Thread.Sleep(50);
			DateTime locMiddle = DateTime.Now;
			Thread.Sleep(50);
			Write("BraneNo", "late");
			// The end is set one second ahead so that "late" falls inside the range.
			Assert.Equal("late", Messages(prvLog.pubGetEventLogFilteredByTimeArray(locMiddle, DateTime.Now.AddSeconds(1))));
			Assert.Equal("early", Messages(prvLog.pubGetEventLogFilteredByTimeArray(locStart, locMiddle)));
		}

		/// <summary>Keeps the messages of the entries it is sent.</summary>
		public class MessageSink : MarshalByRefObject
		{
			/// <summary>
			/// The class derives from MarshalByRefObject so the service can call the sink by
			/// reference; each entry it receives is appended here.
			/// </summary>
			public string pubMessages = "";
			public void pubMessageEvent(EventLogEntryInfo parEvent)
			{
				pubMessages += parEvent.pubMessage;
			}
		}

		[Fact]
		public void CurrentIndexFollowsANewEntryWhileMonitoringAndTheEntryIsSent()
		{
			Write("BraneNo", "m1");
			MessageSink locSink = new MessageSink();
			// The proxy was obtained with the LoggerEventLog type, so it can be cast to the class
			// to reach its delegate.
			LoggerEventLog locLog = (LoggerEventLog)prvLog;
			locLog.pubMessageEventDelegate += new MessageEventDelegate(locSink.pubMessageEvent);
			prvLog.pubStartMonitoring();
			Write("BraneNo", "m2");
			// Entries arrive asynchronously while monitoring, so the test polls for up to 50 × 100
			// ms until both the index and the sink show m2.
			for (int i = 0; i < 50 && (prvLog.pubGetCurrentIndex() != 2 || !locSink.pubMessages.EndsWith("m2")); i++) Thread.Sleep(100);
			Assert.Equal(2, prvLog.pubGetCurrentIndex());
			Assert.EndsWith("m2", locSink.pubMessages);
			prvLog.pubStopMonitoring();
			// The published object outlives the test, so the sink is removed to keep later tests
			// from calling it.
			locLog.pubMessageEventDelegate -= new MessageEventDelegate(locSink.pubMessageEvent);
		}

		[Fact]
		public void ConnectThrowsWhenTheServiceDoesNotAnswer()
		{
			// The plug-in's files go to the current directory, which TempFolder.Run makes a fresh
			// folder.
			TempFolder.Run(dir =>
			{
				EventPluginConnection.EventPluginConnection locConnection = new EventPluginConnection.EventPluginConnection();
				locConnection.pubAttachToPlugin(new CPlugin());
				// Nothing listens on DeadPort, so the connect throws and the state stays stopped;
				// the same connection then succeeds against the live URL.
				Assert.ThrowsAny<Exception>(() => locConnection.pubConnectToLoggerServer("tcp://localhost:" + Loopback.DeadPort));
				Assert.Equal((int)EServiceStateType.uiServiceStopped, locConnection.pubGetServiceState());
				locConnection.pubConnectToLoggerServer(Loopback.Url);
				Assert.Equal((int)EServiceStateType.uiServiceStarted, locConnection.pubGetServiceState());
			});
		}

		/// <summary>The plug-in as ConfApp joins it: connection attached, connected, control built.</summary>
		private static CEventControl OpenControl(int parMaxEvents, bool parOnlyLoggerEvents)
		{
			// The settings are written to the current directory first, so the control finds them
			// when GetControl builds it.
			EventControlSettings locSettings = new EventControlSettings();
			locSettings.pubMaxEventsNumber = parMaxEvents;
			locSettings.pubShowOnlyLoggerEvents = parOnlyLoggerEvents;
			locSettings.pubWriteSettings();
			CPlugin locPlugin = new CPlugin();
			EventPluginConnection.EventPluginConnection locConnection = new EventPluginConnection.EventPluginConnection();
			locConnection.pubAttachToPlugin(locPlugin);
			locConnection.pubConnectToLoggerServer(Loopback.Url);
			return (CEventControl)locPlugin.GetControl();
		}

		private static DataView Rows(CEventControl parControl)
		{
			// The grid is the control's first child, and its DataSource is the DataView of the
			// shown entries.
			return (DataView)((DataGrid)parControl.Controls[0]).DataSource;
		}

		[Fact]
		public void NewEntriesArePolledAndTheTableKeepsTheMaximum()
		{
			TempFolder.Run(dir =>
			{
				Write("BraneNo", "m1", "m2", "m3", "m4", "m5");
				using (CEventControl locControl = OpenControl(3, false))
				{
					// With a maximum of 3 and five entries, only the newest three are loaded.
					Assert.Equal("m3 m4 m5", Messages(Rows(locControl)));
					Write("TorraNix", "m6", "m7");
					// DoEvents runs pending window messages, so the control's UI-thread work can
					// go on while the test waits, for up to 100 × 50 ms.
					for (int i = 0; i < 100 && !Messages(Rows(locControl)).EndsWith("m7"); i++)
					{
						Application.DoEvents();
						Thread.Sleep(50);
					}
					// m6 and m7 are appended and the oldest row is dropped, so the table keeps
					// three rows.
					Assert.Equal("m5 m6 m7", Messages(Rows(locControl)));
				}
			});
		}

		[Fact]
		public void PolledEntriesAreAddedWhileTheTableIsBelowTheMaximum()
		{
			TempFolder.Run(dir =>
			{
				Write("BraneNo", "m1", "m2");
				using (CEventControl locControl = OpenControl(200, false))
				{
					Write("TorraNix", "m3");
					for (int i = 0; i < 100 && !Messages(Rows(locControl)).EndsWith("m3"); i++)
					{
						Application.DoEvents();
						Thread.Sleep(50);
					}
					// Below the maximum of 200 nothing is dropped, and m3 is appended after the
					// initial two.
					Assert.Equal("m1 m2 m3", Messages(Rows(locControl)));
				}
			});
		}

		[Fact]
		public void OnlyLoggerEventsKeepsTheLoggerSourcesEvenWithAQuote()
		{
			TempFolder.Run(dir =>
			{
				// A source name with an apostrophe is added to the logger sources; its entry must
				// survive the only-logger filter, as BraneNo's does, while "Other Program" is left
				// out.
				WELLAVEXLog.pubWELLAVEXLog.pubSourceNames.Add("O'Neil Recorder");
				Write("BraneNo", "logger");
				Write("Other Program", "other");
				Write("O'Neil Recorder", "quoted");
				using (CEventControl locControl = OpenControl(200, true))
					Assert.Equal("logger quoted", Messages(Rows(locControl)));
			});
		}

		[Fact]
		public void AnEventPastAMissedIndexReloadsTheTable()
		{
			TempFolder.Run(dir =>
			{
				Write("BraneNo", "m1", "m2");
				using (CEventControl locControl = OpenControl(200, false))
				{
					Write("BraneNo", "m3", "m4");
					// Index 4 arrives while 3 was never shown: the table is reloaded from the log.
					locControl.pubMessageEvent(new EventLogEntryInfo("m4", "Warning", "BraneNo", DateTime.Now, 4));
					Assert.Equal("m1 m2 m3 m4", Messages(Rows(locControl)));
				}
			});
		}
	}
}
