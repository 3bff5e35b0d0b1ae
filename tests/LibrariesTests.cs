/*
 * Tests the smaller library parts without a running service. These are the TempFolder helper used
 * by every test class, the XML round trip of EventControlSettings, the callback schedulers and
 * EventGuard, and Parameter_Info validation. The scheduler tests hand over arrays of delegates
 * with an invoker and a removal callback, and wait on reset events rather than fixed sleeps. The
 * deadline test shortens a private static delay through reflection and restores it afterwards.
 * Parallel runs are switched off for the whole assembly because the current directory and loopback
 * ports are shared by the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ConfigPluginTypes;
using CSharpUtils;
using EventPlugin;
using Xunit;

// Several tests change the current directory or listen on loopback ports, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WellavexTests
{
	/// <summary>Runs a test body in a fresh temporary folder made the current directory.</summary>
	public static class TempFolder
	{
		public static string Create()
		{
			// The "N" format gives 32 hex digits without dashes, so each call makes a new folder
			// under the temp path; folders are never deleted here.
			string locPath = Path.Combine(Path.GetTempPath(), "wellavex-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(locPath);
			return locPath;
		}

		public static void Run(Action<string> parBody)
		{
			// The current directory is process-wide; it is restored in finally even when the body
			// throws, which only works because tests do not run in parallel.
			string locOld = Directory.GetCurrentDirectory();
			string locPath = Create();
			Directory.SetCurrentDirectory(locPath);
			try { parBody(locPath); }
			finally { Directory.SetCurrentDirectory(locOld); }
		}
	}

	public class SettingsSerializerTests
	{
		[Fact]
		public void EventControlSettingsAreWrittenAndReadBack()
		{
			TempFolder.Run(dir =>
			{
				// A fresh folder has no settings file, so reading gives null.
				Assert.Null(EventControlSettings.pubReadSettings());

				EventControlSettings locSettings = new EventControlSettings();
				locSettings.pubMaxEventsNumber = 42;
				locSettings.pubShowOnlyLoggerEvents = true;
				locSettings.pubWriteSettings();

				// The settings are saved as EventControlSettings.xml in the current directory.
				Assert.True(File.Exists(Path.Combine(dir, "EventControlSettings.xml")));
				EventControlSettings locRead = (EventControlSettings)EventControlSettings.pubReadSettings();
				Assert.Equal(42, locRead.pubMaxEventsNumber);
				Assert.True(locRead.pubShowOnlyLoggerEvents);
			});
		}

		[Fact]
		public void UnreadableSettingsFileGivesNull()
		{
			TempFolder.Run(dir =>
			{
				// A file that is not XML also reads as null rather than throwing.
				File.WriteAllText(Path.Combine(dir, "EventControlSettings.xml"), "not xml");
				Assert.Null(EventControlSettings.pubReadSettings());
			});
		}
	}

	public class CallbackSchedulerTests
	{
		private delegate void Callback(int parValue);

		private static Delegate[] Calls(List<string> parLog, params string[] parNames)
		{
			List<Delegate> locList = new List<Delegate>();
			foreach (string locName in parNames)
			{
				// Each lambda captures its own copy of the name; "bad" throws instead of logging.
				// The other callbacks add name plus argument under a lock, because schedulers may
				// call them on worker threads.
				string locCopy = locName;
				locList.Add(new Callback(v =>
				{
					if (locCopy == "bad") throw new InvalidOperationException("subscriber failed");
					lock (parLog) parLog.Add(locCopy + v);
				}));
			}
			return locList.ToArray();
		}

		/// <summary>
		/// The theory runs once with the immediate scheduler and once with the factory default.
		/// </summary>
		public static IEnumerable<object[]> Schedulers()
		{
			yield return new object[] { new CallbackImmediateScheduler() };
			yield return new object[] { CallbackSchedulerFactory.createDefault() };
		}

		[Theory]
		[MemberData(nameof(Schedulers))]
		public void EveryCallbackIsCalledAndAThrowingOneIsRemoved(ICallbackScheduler parScheduler)
		{
			List<string> locLog = new List<string>();
			List<Delegate> locRemoved = new List<Delegate>();
			Delegate[] locCalls = Calls(locLog, "a", "bad", "c");
			ManualResetEvent locDone = new ManualResetEvent(false);
			parScheduler.start();
			try
			{
				// Expected result: "a7" and "c7" are logged, and only the throwing "bad" delegate
				// is passed to the removal callback.
				parScheduler.schedule(locCalls, d => ((Callback)d)(7), d => { lock (locRemoved) locRemoved.Add(d); });
				// The test treats this second batch's run as proof that the first batch is done,
				// which holds when batches run in scheduling order.
				parScheduler.schedule(new Delegate[] { new Callback(v => locDone.Set()) }, d => ((Callback)d)(0), d => { });
				Assert.True(locDone.WaitOne(5000));
				Assert.Equal(new[] { "a7", "c7" }, locLog.ToArray());
				Assert.Equal(new[] { locCalls[1] }, locRemoved.ToArray());
			}
			finally { parScheduler.stop(); }
		}

		[Fact]
		public void EventGuardCallsTheRestAfterAThrowingDelegate()
		{
			List<string> locLog = new List<string>();
			List<Delegate> locRemoved = new List<Delegate>();
			Delegate[] locCalls = Calls(locLog, "bad", "b");
			// With "bad" first, "b" is still called, and only the thrower is reported for removal.
			new EventGuard().checkedEventCall(locCalls, d => ((Callback)d)(1), d => locRemoved.Add(d));
			Assert.Equal(new[] { "b1" }, locLog.ToArray());
			Assert.Equal(new[] { locCalls[0] }, locRemoved.ToArray());
		}

		[Fact]
		public void DeadlineSchedulerMovesPendingCallsToANewWorkerWhenACallOverruns()
		{
			// MAX_CALL_DELAY is a private static read and set by reflection; it is shortened to
			// 200 ms and restored in finally, because the static is shared with later use.
			FieldInfo locDelay = typeof(CallbackDeadlineScheduler).GetField("MAX_CALL_DELAY", BindingFlags.Static | BindingFlags.NonPublic);
			object locOldDelay = locDelay.GetValue(null);
			locDelay.SetValue(null, TimeSpan.FromMilliseconds(200));
			ManualResetEvent locRelease = new ManualResetEvent(false);
			ManualResetEvent locStuckStarted = new ManualResetEvent(false);
			ManualResetEvent locLaterRan = new ManualResetEvent(false);
			CallbackDeadlineScheduler locScheduler = new CallbackDeadlineScheduler();
			locScheduler.start();
			try
			{
				// This callback signals that it started, then blocks for up to 10 s and holds the
				// worker.
				locScheduler.schedule(new Delegate[] { new Callback(v => { locStuckStarted.Set(); locRelease.WaitOne(10000); }) }, d => ((Callback)d)(0), d => { });
				locScheduler.schedule(new Delegate[] { new Callback(v => locLaterRan.Set()) }, d => ((Callback)d)(0), d => { });
				Assert.True(locStuckStarted.WaitOne(5000));
				// The second call waits behind the stuck one until the deadline passes.
				Assert.False(locLaterRan.WaitOne(100));
				// Waiting 300 ms goes past the 200 ms deadline.
				Thread.Sleep(300);
				// New work after the deadline moves the pending call to a fresh worker.
				locScheduler.schedule(new Delegate[0], d => { }, d => { });
				Assert.True(locLaterRan.WaitOne(5000));
			}
			finally
			{
				// The release comes before stop, so the blocked callback can return.
				locRelease.Set();
				locScheduler.stop();
				locDelay.SetValue(null, locOldDelay);
			}
		}
	}

	public class ParameterInfoValidateTests
	{
		[Fact]
		public void IntIsClampedToItsLimitsAndUnparsableTextPassesThrough()
		{
			Parameter_Info locInfo = new Parameter_Info();
			locInfo.pubParameterType = "int";
			locInfo.pubParameterMinimum = "0";
			locInfo.pubParameterMaximum = "100";
			// 250 is clamped to the maximum of 100, -5 to the minimum of 0; "abc" does not parse
			// and is returned unchanged.
			Assert.Equal("100", locInfo.pubValidate("250"));
			Assert.Equal("0", locInfo.pubValidate("-5"));
			Assert.Equal("42", locInfo.pubValidate("42"));
			Assert.Equal("abc", locInfo.pubValidate("abc"));
		}

		[Fact]
		public void ListStringRefusesOtherCharacters()
		{
			// The second constructor argument is the value that a refused input gives back.
			Parameter_Info locInfo = new Parameter_Info("Channels", "1,2");
			locInfo.pubParameterType = "list_string";
			Assert.Equal("1,2,3", locInfo.pubValidate("1,2,3"));
			// The semicolon is refused, so the result is the earlier "1,2".
			Assert.Equal("1,2", locInfo.pubValidate("1;2"));
		}
	}
}
