/*
 * Tests drive the purge side end to end over the shared loopback remoting channel, each inside its
 * own temporary folder. StartPurgeServer writes the ini and the sized storage files and publishes
 * PurgeReflection as a singleton, and ConnectPlugin attaches and connects the plug-in and shows
 * its control in a form. The tests then read figures through a remoting proxy, read the VU meters'
 * private fields, raise protected WinForms handlers by reflection, and check the values that reach
 * the ini through ConfigurationTests.FileValue. The registration is process-wide, so a static flag
 * makes every test share one published URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using PurgePlugin;
using PurgePluginConnection;
using PurgePluginTypes;
using VuMeterLibrary;
using Xunit;

namespace WellavexTests
{
	/// <summary>
	/// The purge side as TorraNix and ConfApp join it: RemotePurgeServer over the purge server stand-in,
	/// PurgeReflection published on the loopback channel at its real object URI, PurgePluginConnection
	/// connecting PurgePlugin.CPlugin, and the configuration service behind the plug-in's changes.
	/// Storage1 holds Line01 (2 Mb) and 1 Mb of other files, Storage2 holds Line03 (1 Mb).
	/// </summary>
	public class PurgeTests
	{
		/// <summary>
		/// An absolute minimum of 100 Mb kept free and two storage paths: Line01 (500 Mb) and
		/// Line02 (300 Mb) on StoragePath1, Line03 (400 Mb) on StoragePath2, so the tests expect
		/// allocations of 800 and 400.
		/// </summary>
		internal const string Ini =
			"[system]\nUseRelativeMinFreeSpace=no\nMinDiskFreeSpace=100\nStoragePath1=Storage1\nStoragePath2=Storage2\n" +
			"[Line]\nMode=continuous,vox,disable\n" +
			"[Line01]\nChannel=1\nChannelName=Line 1\nMode=continuous\nMaxMegaBytes=500\nStoragePath=StoragePath1\n" +
			"[Line02]\nChannel=1\nChannelName=Line 2\nMode=vox\nMaxMegaBytes=300\nStoragePath=StoragePath1\n" +
			"[Line03]\nChannel=2\nChannelName=Line 3\nMode=continuous\nMaxMegaBytes=400\nStoragePath=StoragePath2\n";

		/// <summary>
		/// Set after the first registration and read and written only under the lock on
		/// typeof(PurgeTests), because a second RegisterWellKnownServiceType for the same URI must
		/// not happen.
		/// </summary>
		private static bool prvPublished = false;

		/// <summary>
		/// Writes a zero-filled file of whole megabytes (1 gives 1048576 bytes) and creates its
		/// folder first, so the purge figures, counted in Mb, come out exact.
		/// </summary>
		private static void WriteMegaBytes(string parFile, int parMegaBytes)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(parFile));
			File.WriteAllBytes(parFile, new byte[parMegaBytes * 1024 * 1024]);
		}

		/// <summary>Fills the folder, makes the purge server and publishes PurgeReflection (once per run).</summary>
		internal static RemotePurgeServer StartPurgeServer(string parDir)
		{
			// An ini already in the folder is left as it is; only a missing one gets the default
			// text.
			if (!File.Exists(Path.Combine(parDir, "BelleVelWinService.ini")))
				File.WriteAllText(Path.Combine(parDir, "BelleVelWinService.ini"), Ini);
			// Storage1 ends with 3 Mb used (2 in Line01 and 1 loose) and Storage2 with 1 Mb, while
			// the empty Line02 folder makes that line read 0.
			WriteMegaBytes(Path.Combine(parDir, "Storage1", "Line01", "a.wav"), 2);
			WriteMegaBytes(Path.Combine(parDir, "Storage1", "notes.bin"), 1);
			WriteMegaBytes(Path.Combine(parDir, "Storage2", "Line03", "b.wav"), 1);
			Directory.CreateDirectory(Path.Combine(parDir, "Storage1", "Line02"));
			RemotePurgeServer locServer = new RemotePurgeServer();
			// Parallel test classes may call this at once, so the check and the flag change
			// together under the lock.
			lock (typeof(PurgeTests))
			{
				if (!prvPublished)
					RemotingConfiguration.RegisterWellKnownServiceType(typeof(PurgeReflection), "TorraNix/PurgeReflection", WellKnownObjectMode.Singleton);
				prvPublished = true;
			}
			return locServer;
		}

		/// <summary>ConfApp's steps: attach the plug-in, connect, show its control in a window.</summary>
		private static CPlugin ConnectPlugin(out Form parForm, params Common.IConnection[] parOtherConnections)
		{
			CPlugin locPlugin = new CPlugin();
			PurgePluginConnection.PurgePluginConnection locConnection = new PurgePluginConnection.PurgePluginConnection();
			// The connection is attached to the plug-in before it connects; the first read of
			// Loopback.Url creates and registers the channel.
			locConnection.pubAttachToPlugin(locPlugin);
			locConnection.pubConnectToLoggerServer(Loopback.Url);
			// Extra connections, such as the configuration one, join the same plug-in and URL, so
			// changes made in its control are sent on through them.
			foreach (Common.IConnection locOther in parOtherConnections)
			{
				locOther.pubAttachToPlugin(locPlugin);
				locOther.pubConnectToLoggerServer(Loopback.Url);
			}
			parForm = new Form();
			parForm.Size = new System.Drawing.Size(600, 600);
			Control locControl = locPlugin.GetControl();
			locControl.Dock = DockStyle.Fill;
			parForm.Controls.Add(locControl);
			// Showing the form and pumping messages once creates and lays out the controls before
			// the tests look for meters, charts and labels.
			parForm.Show();
			Application.DoEvents();
			return locPlugin;
		}

		/// <summary>
		/// Depth-first, each parent before its own children, in Controls order; tests rely on this
		/// order when they take the first meter as Line01.
		/// </summary>
		private static List<T> Find<T>(Control parControl) where T : Control
		{
			List<T> locFound = new List<T>();
			foreach (Control locChild in parControl.Controls)
			{
				if (locChild is T)
					locFound.Add((T)locChild);
				locFound.AddRange(Find<T>(locChild));
			}
			return locFound;
		}

		private static float MeterLevel(VuMeter parMeter)
		{
			// Reads the meter's private level field, which holds the value the bar shows, and
			// casts it to float.
			return (float)typeof(VuMeter).GetField("prvdBmLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parMeter);
		}

		private static void Raise(Control parControl, string parMethod, EventArgs parArgs)
		{
			// Finds the protected handler by the exact runtime type of the arguments, so
			// MouseEventArgs picks the mouse overload.
			parControl.GetType().GetMethod(parMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { parArgs.GetType() }, null)
				.Invoke(parControl, new object[] { parArgs });
		}

		[Fact]
		public void PurgeReflectionServesTheFiguresOfTheStorageFolders()
		{
			TempFolder.Run(dir =>
			{
				StartPurgeServer(dir);
				// A proxy to the published singleton, so every figure below is computed where the
				// object is hosted.
				PurgeReflection locReflection = (PurgeReflection)Activator.GetObject(typeof(PurgeReflection), Loopback.Url + "/TorraNix/PurgeReflection");
				// The drive is the one with the longest root that prefixes the temporary folder,
				// compared with '/' separators.
				DriveInfo locDrive = DriveInfo.GetDrives().Where(d => (dir + "/").StartsWith(d.RootDirectory.FullName.TrimEnd('/') + "/"))
					.OrderBy(d => d.RootDirectory.FullName.Length).Last();

				Assert.Equal(2, locReflection.pubGetPurgeDrivesNumber());
				Assert.Equal(3, locReflection.pubGetPurgeLinesNumber());
				Assert.Equal(Path.Combine(dir, "Storage2"), locReflection.pubGetStoragePath(1));
				Assert.Equal("StoragePath2", locReflection.pubGetStoragePathSettingName(1));
				Assert.Equal(locDrive.Name, locReflection.pubGetGetPurgeDriveName(0));
				// Sizes are whole megabytes from integer division.
				Assert.Equal((int)(locDrive.TotalSize / (1024 * 1024)), locReflection.pubGetPurgeDriveSize(0));
				// Free space may change between the two readings, so 100 Mb either way is allowed.
				Assert.InRange(locReflection.pubGetPurgeDriveFreeSpace(0), (int)(locDrive.AvailableFreeSpace / (1024 * 1024)) - 100, (int)(locDrive.AvailableFreeSpace / (1024 * 1024)) + 100);
				// Storage1 counts Line01 and notes.bin (2 + 1), and Storage2 counts Line03.
				Assert.Equal(new[] { 3, 1 }, new[] { locReflection.pubGetPurgeDriveUsedSpace(0), locReflection.pubGetPurgeDriveUsedSpace(1) });
				// Allocation per drive adds its lines' MaxMegaBytes: 500 + 300 and 400.
				Assert.Equal(new[] { 800, 400 }, new[] { locReflection.pubGetAllocSpace(0), locReflection.pubGetAllocSpace(1) });
				Assert.Equal(100, locReflection.pubGetMinDriveFreeSpace(0));
				// Line01 2 Mb, the empty Line02 0, Line03 1 Mb.
				Assert.Equal(new[] { 2, 0, 1 }, Enumerable.Range(0, 3).Select(l => locReflection.pubGetLineUsedSpace(0, l)));
				Assert.Equal(300, locReflection.pubGetLineAllocSpace(0, 1));
				Assert.Equal("StoragePath2", locReflection.pubGetLineStoragePathSettingName(0, 2));
			});
		}

		[Fact]
		public void PurgeUtilityShowsTheFiguresOfTheFolderAndFollowsThePurgeEvents()
		{
			TempFolder.Run(dir =>
			{
				RemotePurgeServer locServer = StartPurgeServer(dir);
				Form locForm;
				CPlugin locPlugin = ConnectPlugin(out locForm);
				try
				{
					Assert.Equal("Purge Utility", locPlugin.GetCaption());
					Assert.NotNull(locPlugin.GetIcon());
					List<VuMeter> locMeters = Find<VuMeter>(locForm);
					// One meter per line, showing its used Mb.
					Assert.Equal(new float[] { 2, 0, 1 }, locMeters.Select(MeterLevel));
					// One circle chart per storage drive.
					Assert.Equal(2, Find<CircleChart>(locForm).Count);
					// the legend shows the last drive: Storage2 with 1 Mb of recordings and no other files of its own
					Assert.Contains(Find<Label>(locForm), l => l.Text == "Actual recording usage (1Mb)");

					// the purge server's timer reports the line that has grown since
					WriteMegaBytes(Path.Combine(dir, "Storage1", "Line02", "c.wav"), 1);
					// With c.wav just written, the timer's next pass must report Line02 at 1 Mb.
					locServer.pubStart();
					// (the window's thread takes the drive events, as the program's message loop does)
					for (int locWait = 0; locWait < 100 && MeterLevel(locMeters[1]) != 1; locWait++)
					{
						// Pumps messages while waiting, up to 100 × 100 ms (10 s), since the meter
						// changes on the window's thread.
						Application.DoEvents();
						Thread.Sleep(100);
					}
					// Stopped before the assertion, so no timer pass runs after the form is
					// disposed.
					locServer.pubStop();
					Assert.Equal(1, MeterLevel(locMeters[1]));
				}
				finally
				{
					locForm.Dispose();
				}
			});
		}

		[Fact]
		public void AdjustCheckBoxMarkerAndModeReachTheConfigurationService()
		{
			TempFolder.Run(dir =>
			{
				// The configuration service is started first, so the plug-in's changes can land in
				// the ini that FileValue reads.
				ConfigurationTests.StartConfigurationService(dir, Ini);
				StartPurgeServer(dir);
				Form locForm;
				CPlugin locPlugin = ConnectPlugin(out locForm, new ConfigPluginConnection.ConfigPluginConnection());
				try
				{
					// The only check box turns relative minimum free space from no to yes.
					CheckBox locCheckBox = Find<CheckBox>(locForm).Single();
					Raise(locCheckBox, "OnClick", EventArgs.Empty);
					Assert.Equal("yes", ConfigurationTests.FileValue(dir, "system", "UseRelativeMinFreeSpace"));

					List<VuMeter> locMeters = Find<VuMeter>(locForm);
					((ToolStripMenuItem)locMeters[0].ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "VOX")).PerformClick();
					// The VOX item in Line01's meter menu sets that line's Mode.
					Assert.Equal("vox", ConfigurationTests.FileValue(dir, "Line01", "Mode"));

					// drag Line01's marker (at 500 Mb) 40 pixels to the right
					VuMeter locMeter = locMeters[0];
					// The private bar rectangle and the x of 500 Mb give the marker's pixel, and
					// the drag starts at the bar's bottom edge.
					object locBar = typeof(VuMeter).GetMethod("prvBarRectangle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(locMeter, null);
					int locX = (int)(float)typeof(VuMeter).GetMethod("prvXOf", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(locMeter, new object[] { 500f, locBar });
					int locY = ((System.Drawing.Rectangle)locBar).Bottom;
					float locDragged = 0;
					locMeter.pubTriggerLevelHandler += (n, level) => locDragged = level;
					Raise(locMeter, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, locX, locY, 0));
					Raise(locMeter, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, locX + 20, locY, 0));
					Raise(locMeter, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, locX + 40, locY, 0));
					// Moving right raises the level, and the ini gets its integer part.
					Assert.True(locDragged > 500);
					Assert.Equal(((int)locDragged).ToString(), ConfigurationTests.FileValue(dir, "Line01", "MaxMegaBytes"));

					// Adjust on Storage1 rescales Line01, as dragged, and Line02 to 81 % of the space recording
					// may use there; pressed again, it finds them there
					PurgeReflection locReflection = (PurgeReflection)Activator.GetObject(typeof(PurgeReflection), Loopback.Url + "/TorraNix/PurgeReflection");
					// Space recording may use on Storage1: used plus free less the 100 Mb kept
					// free.
					int locUsable = locReflection.pubGetPurgeDriveUsedSpace(0) + locReflection.pubGetPurgeDriveFreeSpace(0) - 100;
					// A second press, on values already scaled, must leave them as they are.
					for (int locPress = 0; locPress < 2; locPress++)
					{
						Raise(Find<Button>(locForm).Single(b => b.Name == "AdjustButton0"), "OnClick", EventArgs.Empty);
						int locLine01 = int.Parse(ConfigurationTests.FileValue(dir, "Line01", "MaxMegaBytes"));
						int locLine02 = int.Parse(ConfigurationTests.FileValue(dir, "Line02", "MaxMegaBytes"));
						// Together Line01 and Line02 get 80 to 82 % of the usable space.
						Assert.InRange(locLine01 + locLine02, (int)(0.80 * locUsable), (int)(0.82 * locUsable));
						// Their ratio keeps dragged to 300; with 600 dragged, Line01 comes out at
						// twice Line02.
						Assert.InRange(locLine01 * 300.0 / (locLine02 * (int)locDragged), 0.99, 1.01);
					}
					// Line03 is on Storage2 and is left alone.
					Assert.Equal("400", ConfigurationTests.FileValue(dir, "Line03", "MaxMegaBytes"));
				}
				finally
				{
					locForm.Dispose();
				}
			});
		}

		[Fact]
		public void AllocationWarningTellsTooHighNoRoomAndHidesWhenNotInitialised()
		{
			TempFolder.Run(dir =>
			{
				StartPurgeServer(dir);
				Form locForm;
				CPlugin locPlugin = ConnectPlugin(out locForm);
				try
				{
					Label locWarning = Find<Label>(locForm).Single(l => l.Name == "prvWarningLabel0");
					// Storage1: 800 Mb allocated, 3 Mb used, 100 Mb to keep free
					Assert.False(locWarning.Visible);
					// 800 Mb allocated does not fit in 3 used plus 500 free less the 100 to keep,
					// so this warning shows.
					locPlugin.pubPurgeDriveEvent(new PurgeDriveEventArgs { pubDrive = "/", pubChannelNumber = 0, pubUsedDiskSpace = 3, pubFreeDiskSpace = 500 });
					Assert.True(locWarning.Visible);
					Assert.StartsWith("Warning: allocated space is too high", locWarning.Text);
					// 3 used plus 50 free is below the 100 Mb to keep free.
					locPlugin.pubPurgeDriveEvent(new PurgeDriveEventArgs { pubDrive = "/", pubChannelNumber = 0, pubUsedDiskSpace = 3, pubFreeDiskSpace = 50 });
					Assert.True(locWarning.Visible);
					Assert.StartsWith("Warning: there is not enough space on disk", locWarning.Text);
					// Used space -1 hides the warning.
					locPlugin.pubPurgeDriveEvent(new PurgeDriveEventArgs { pubDrive = "/", pubChannelNumber = 0, pubUsedDiskSpace = -1, pubFreeDiskSpace = 50 });
					Assert.False(locWarning.Visible);

					// the purge server's events come on a remoting thread; the legend follows on the window's
					bool locCheck = Control.CheckForIllegalCrossThreadCalls;
					// Checks turned on, so an update made on the raising thread would throw.
					Control.CheckForIllegalCrossThreadCalls = true;
					try
					{
						Exception locError = null;
						// The event is raised off the window's thread, and any error is kept for
						// the assertion.
						Thread locThread = new Thread(() =>
						{
							try { locPlugin.pubPurgeDriveEvent(new PurgeDriveEventArgs { pubDrive = "/", pubChannelNumber = 0, pubUsedDiskSpace = 7, pubFreeDiskSpace = 500 }); }
							catch (Exception e) { locError = e; }
						});
						locThread.Start();
						// The window's thread keeps pumping, so anything the plug-in hands to it
						// can run while the other thread waits.
						while (locThread.IsAlive)
							Application.DoEvents();
						Assert.Null(locError);
						Assert.Contains(Find<Label>(locForm), l => l.Text == "Actual recording usage (7Mb)");
					}
					finally
					{
						// The previous setting is restored for the tests that follow.
						Control.CheckForIllegalCrossThreadCalls = locCheck;
					}
				}
				finally
				{
					locForm.Dispose();
				}
			});
		}

		[Fact]
		public void AdjustOnADriveWithNothingAllocatedLeavesItsLimits()
		{
			TempFolder.Run(dir =>
			{
				// Line01 and Line02 start at 0, so Storage1 has nothing allocated to scale.
				ConfigurationTests.StartConfigurationService(dir, Ini.Replace("MaxMegaBytes=500", "MaxMegaBytes=0").Replace("MaxMegaBytes=300", "MaxMegaBytes=0"));
				StartPurgeServer(dir);
				Form locForm;
				ConnectPlugin(out locForm, new ConfigPluginConnection.ConfigPluginConnection());
				try
				{
					Raise(Find<Button>(locForm).Single(b => b.Name == "AdjustButton0"), "OnClick", EventArgs.Empty);
					Assert.Equal("0", ConfigurationTests.FileValue(dir, "Line01", "MaxMegaBytes"));
					Assert.Equal("0", ConfigurationTests.FileValue(dir, "Line02", "MaxMegaBytes"));
				}
				finally
				{
					locForm.Dispose();
				}
			});
		}

		[Fact]
		public void PurgeEventWithoutSubscriberOrWithAThrowingOneStaysAtThePurgeServerAndTheOthersGetIt()
		{
			TempFolder.Run(dir =>
			{
				RemotePurgeServer locServer = StartPurgeServer(dir);
				// A line event with no subscriber must not throw.
				locServer.pubPurgeLineEventHandler(1, 0, 5);

				// PurgeReflection monitoring with no client of its own relays into a null event
				PurgeReflection locReflection = new PurgeReflection();
				// Monitoring started on a local PurgeReflection that nobody has subscribed to, so
				// the drive event below reaches an empty event.
				locReflection.pubStartMonitoring();
				locServer.pubPurgeDriveEventHandler("/", 0, 3, 500);

				// a subscriber that is gone is dropped, and the others still get the event,
				// at the purge server and at the PurgeReflection its clients subscribe to
				int locGone = 0, locLater = 0, locClientGone = 0, locClientLater = 0;
				// On each side the first subscriber throws a RemotingException once and is
				// dropped, while the second gets both events: 1, 2, 1, 2.
				locServer.dlgPurge += e => { locGone++; throw new RemotingException("client gone"); };
				locServer.dlgPurge += e => locLater++;
				locReflection.dlgPurge += e => { locClientGone++; throw new RemotingException("client gone"); };
				locReflection.dlgPurge += e => locClientLater++;
				locServer.pubPurgeEventHandler(1);
				locServer.pubPurgeEventHandler(0);
				Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { locGone, locLater, locClientGone, locClientLater });
				// Monitoring is stopped so it does not outlast the test.
				locReflection.pubStopMonitoring();
			});
		}
	}
}
