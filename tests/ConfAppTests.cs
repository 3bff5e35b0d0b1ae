/*
 * Tests ConfApp's saved settings, its lookup of hosts and plug-ins, the copies the connections
 * dialog edits, and the main window's loading and switching of plug-ins. Each test that touches
 * files works in the folder TempFolder.Run supplies, writing plugin.cfg, the settings and an empty
 * remoting configuration there. The window tests start the configuration service through
 * ConfigurationTests.StartConfigurationService, so ConfigPlugin has something to connect to on the
 * loopback channel. RunFormMain builds a form with one plug-in and hands its descriptor to the
 * test body. PumpUntil runs the message loop while connections complete, and Field reads the
 * form's private controls by reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ConfApp;
using vbAccelerator.Components.ListBarControl;
using Xunit;

namespace WellavexTests
{
	/// <summary>
	/// ConfApp's settings, its main window loading the plug-ins of plugin.cfg (ConfigPlugin, whose
	/// service is the configuration service published on the loopback channel), chosen from the list bar.
	/// </summary>
	public class ConfAppTests
	{
		[Fact]
		public void SettingsAreWrittenAndReadBackWithAHostAndItsPlugins()
		{
			TempFolder.Run(dir =>
			{
				// Nothing has been written in the fresh folder yet, so reading gives null.
				Assert.Null(ConfAppSettings.pubReadSettings());
				ConfAppSettings locSettings = new ConfAppSettings();
				locSettings.pubVisible = false;
				// With no name, pubFindHost gives index 0, the localhost entry that a new settings
				// object starts with.
				HostInfo locHost = (HostInfo)locSettings.pubHostsInfo[locSettings.pubFindHost()];
				locHost.pubPluginName = "ConfigPlugin";
				// A lookup by name adds the plug-in if it is missing, so ConfigPlugin becomes
				// entry 0 here.
				PluginInfo locPlugin = (PluginInfo)locHost.pubPluginsInfo[locHost.pubFindPlugin("ConfigPlugin")];
				locPlugin.pubPort = "9000";
				locPlugin.pubSize.Width = 640;
				locPlugin.pubLocation.Y = 50;
				// Adds EventPlugin as entry 1, which the next line disables, so the read-back can
				// show that a per-plug-in flag survives.
				locHost.pubFindPlugin("EventPlugin");
				((PluginInfo)locHost.pubPluginsInfo[1]).pubEnable = false;
				locSettings.pubWriteSettings();

				ConfAppSettings locRead = (ConfAppSettings)ConfAppSettings.pubReadSettings();
				Assert.False(locRead.pubVisible);
				HostInfo locReadHost = (HostInfo)locRead.pubHostsInfo[locRead.pubFindHost()];
				Assert.Equal("localhost", locReadHost.pubAddress);
				// The two plug-ins added above, ConfigPlugin and EventPlugin, and no duplicates.
				Assert.Equal(2, locReadHost.pubPluginsInfo.Count);
				// With no name, pubFindPlugin looks for the host's pubPluginName, set to
				// ConfigPlugin before writing.
				PluginInfo locReadPlugin = (PluginInfo)locReadHost.pubPluginsInfo[locReadHost.pubFindPlugin()];
				Assert.Equal("ConfigPlugin", locReadPlugin.pubName);
				Assert.Equal("9000", locReadPlugin.pubPort);
				Assert.Equal(640, locReadPlugin.pubSize.Width);
				Assert.Equal(50, locReadPlugin.pubLocation.Y);
				Assert.False(((PluginInfo)locReadHost.pubPluginsInfo[1]).pubEnable);
			});
		}

		[Fact]
		public void HostsAndPluginsAreFoundOrAdded()
		{
			ConfAppSettings locSettings = new ConfAppSettings();
			// The default host is found with no name and by "localhost"; an unknown name is
			// appended at index 1, which makes two hosts.
			Assert.Equal(0, locSettings.pubFindHost());
			Assert.Equal(0, locSettings.pubFindHost("localhost"));
			Assert.Equal(1, locSettings.pubFindHost("logger2"));
			Assert.Equal(2, locSettings.pubHostsInfo.Count);

			HostInfo locHost = (HostInfo)locSettings.pubHostsInfo[0];
			// No pubPluginName is set yet, so the lookup without a name gives -1.
			Assert.Equal(-1, locHost.pubFindPlugin());
			// The first lookups append EventPlugin at 0 and ConfigPlugin at 1; asking for
			// EventPlugin again returns 0 rather than adding a second entry.
			Assert.Equal(0, locHost.pubFindPlugin("EventPlugin"));
			Assert.Equal(1, locHost.pubFindPlugin("ConfigPlugin"));
			Assert.Equal(0, locHost.pubFindPlugin("EventPlugin"));
			locHost.pubPluginName = "ConfigPlugin";
			Assert.Equal(1, locHost.pubFindPlugin());
			// A chosen name that is not in the list gives -1 and is not added, so the count stays
			// at 2.
			locHost.pubPluginName = "PurgePlugin";
			Assert.Equal(-1, locHost.pubFindPlugin());
			Assert.Equal(2, locHost.pubPluginsInfo.Count);
		}

		[Fact]
		public void ConnectionsDialogEditsCopiesThatTellTheirChanges()
		{
			ConfAppSettings locSettings = new ConfAppSettings();
			HostInfo locHost = (HostInfo)locSettings.pubHostsInfo[locSettings.pubFindHost()];
			((PluginInfo)locHost.pubPluginsInfo[locHost.pubFindPlugin("ConfigPlugin")]).pubSetPresent(true);
			// "Gone" is added but never marked present.
			locHost.pubFindPlugin("Gone");
			using (ConnectionConfig locDialog = new ConnectionConfig(locSettings))
			{
				TreeNode locHostNode = locDialog.pubPluginTreeView.Nodes[0];
				// Only the present plug-in gets a node under the host.
				Assert.Single(locHostNode.Nodes);
				// The node tags hold copies: editing them sets pubIsChanged, while the settings'
				// own host keeps "localhost" and its plug-in keeps a null port.
				HostInfo locHostCopy = (HostInfo)locHostNode.Tag;
				PluginInfo locPluginCopy = (PluginInfo)locHostNode.Nodes[0].Tag;
				Assert.False(locHostCopy.pubIsChanged() || locPluginCopy.pubIsChanged());
				locHostCopy.pubAddress = "logger2";
				locPluginCopy.pubPort = "9000";
				Assert.True(locHostCopy.pubIsChanged() && locPluginCopy.pubIsChanged());
				Assert.Equal("localhost", locHost.pubAddress);
				Assert.Null(((PluginInfo)locHost.pubPluginsInfo[0]).pubPort);
			}
		}

		private static T Field<T>(object parObject, string parName)
		{
			// If no such field exists, GetField returns null and the call throws
			// NullReferenceException.
			return (T)parObject.GetType().GetField(parName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parObject);
		}

		/// <summary>
		/// Runs the main window in a temporary folder holding plugin.cfg with ConfigPlugin, a
		/// remoting file without channels (the test run has its own) and settings that give
		/// ConfigPlugin the port.
		/// </summary>
		private static void RunFormMain(int parPort, Action<FormMain, FormMain.PluginDescriptor> parBody)
		{
			TempFolder.Run(dir =>
			{
				// Gives the service one storage path and one line, enough for ConfigPlugin to
				// list.
				ConfigurationTests.StartConfigurationService(dir, "[system]\nStoragePath1=Storage1\n[Line01]\nMode=continuous\n");
				File.WriteAllText(Path.Combine(dir, "plugin.cfg"), "# plug-ins\nConfigPlugin\n");
				// A configuration with no channels, as the test run registers its own.
				File.WriteAllText(Path.Combine(dir, "ConfApp.exe.config"), "<configuration/>");
				ConfAppSettings locSettings = new ConfAppSettings();
				HostInfo locHost = (HostInfo)locSettings.pubHostsInfo[locSettings.pubFindHost()];
				((PluginInfo)locHost.pubPluginsInfo[locHost.pubFindPlugin("ConfigPlugin")]).pubPort = parPort.ToString();
				locSettings.pubWriteSettings();
				FormMain locForm = new FormMain();
				try
				{
					ListBar locListBar = Field<ListBar>(locForm, "lbPlugin");
					// plugin.cfg names one plug-in, so there is one group with one item, selected
					// from the start.
					Assert.Single(locListBar.Groups);
					Assert.Single(locListBar.SelectedGroup.Items);
					ListBarItem locItem = locListBar.SelectedGroup.Items[0];
					Assert.True(locItem.Selected);
					parBody(locForm, (FormMain.PluginDescriptor)locItem.Tag);
				}
				finally
				{
					locForm.Dispose();
				}
			});
		}

		private static void PumpUntil(Func<bool> parCondition)
		{
			// Messages are processed every 50 ms for at most 15 seconds; the final assert makes a
			// timeout fail the test instead of hanging it.
			DateTime locEnd = DateTime.Now.AddSeconds(15);
			while (!parCondition() && DateTime.Now < locEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			Assert.True(parCondition());
		}

		[Fact]
		public void PluginOfPluginCfgIsLoadedWithItsPanelAndShowsItsControlOnceConnected()
		{
			// The port of Loopback.Url, where the configuration service is published.
			int locPort = new Uri(Loopback.Url).Port;
			RunFormMain(locPort, (locForm, locDscr) =>
			{
				Assert.Equal("ConfigPlugin", locDscr.pubPluginName);
				Assert.Same(Field<Panel>(locForm, "pPlugin"), locDscr.pubPanel.Parent);
				Assert.True(locDscr.pubPanel.Visible);
				// Before the connection completes, the panel shows the connecting text.
				Assert.Equal("Connecting to ConfigPlugin plugin on the server ...", locDscr.prvUnableToConnectToServerLabel.Text);

				// The plug-in's control arrives only after connecting, so the loop is pumped until
				// it appears.
				PumpUntil(() => locDscr.pubControlPlugin != null);
				Assert.True(locDscr.pubConnected);
				Assert.Same(locDscr.pubPanel, locDscr.pubControlPlugin.Parent);
				Assert.False(locDscr.prvUnableToConnectToServerLabel.Visible);
				Assert.Equal("WELLAVEX Services are working properly", Field<NotifyIcon>(locForm, "prvTrayIcon").BalloonTipText);
			});
		}

		[Fact]
		public void ChoosingAPluginShowsItsPanelAndOnlyItsMenus()
		{
			TempFolder.Run(dir =>
			{
				ConfigurationTests.StartConfigurationService(dir, PurgeTests.Ini);
				// PurgePlugin needs the purge server as well as the configuration service.
				PurgeTests.StartPurgeServer(dir);
				File.WriteAllText(Path.Combine(dir, "plugin.cfg"), "ConfigPlugin\nPurgePlugin\n");
				File.WriteAllText(Path.Combine(dir, "ConfApp.exe.config"), "<configuration/>");
				ConfAppSettings locSettings = new ConfAppSettings();
				HostInfo locHost = (HostInfo)locSettings.pubHostsInfo[locSettings.pubFindHost()];
				foreach (string locName in new[] { "ConfigPlugin", "PurgePlugin" })
					((PluginInfo)locHost.pubPluginsInfo[locHost.pubFindPlugin(locName)]).pubPort = new Uri(Loopback.Url).Port.ToString();
				locSettings.pubWriteSettings();
				using (FormMain locForm = new FormMain())
				{
					ListBarGroup locGroup = Field<ListBar>(locForm, "lbPlugin").SelectedGroup;
					FormMain.PluginDescriptor locConfig = (FormMain.PluginDescriptor)locGroup.Items[0].Tag;
					FormMain.PluginDescriptor locPurge = (FormMain.PluginDescriptor)locGroup.Items[1].Tag;
					// Both plug-ins must be connected before switching, so that both have panels
					// and menus to show.
					PumpUntil(() => locConfig.pubControlPlugin != null && locPurge.pubControlPlugin != null);
					Menu.MenuItemCollection locMainMenu = Field<MainMenu>(locForm, "mmMain").MenuItems;
					// The purge plug-in's first menu item, counted by reference in the main menu
					// below.
					MenuItem locPurgeSettings = locPurge.pubPluginInstanse.GetMenu()[0];
					// Called directly with null sender and arguments after the selection is
					// changed by hand, in place of a click on the list bar.
					MethodInfo locItemClicked = typeof(FormMain).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance);
					// Two rounds of purge then config, checking that switching back and forth
					// neither leaves the menu behind nor adds it twice.
					for (int locRound = 0; locRound < 2; locRound++)
					{
						foreach (int locChosen in new[] { 1, 0 })
						{
							locGroup.Items[locChosen].Selected = true;
							locGroup.Items[1 - locChosen].Selected = false;
							locItemClicked.Invoke(locForm, new object[] { null, null });
							Application.DoEvents();
							Assert.Equal(locChosen == 1, locPurge.pubPanel.Visible);
							Assert.Equal(locChosen == 0, locConfig.pubPanel.Visible);
							int locCount = 0;
							foreach (MenuItem locItem in locMainMenu)
								if (locItem == locPurgeSettings) locCount++;
							// The main menu holds exactly one copy of the purge item while purge
							// is chosen, and none while config is.
							Assert.Equal(locChosen == 1 ? 1 : 0, locCount);
						}
					}
				}
			});
		}

		[Fact]
		public void WindowWithNoPluginChosenIsResizedAndMoved()
		{
			TempFolder.Run(dir =>
			{
				// Only a comment line, so no plug-in is loaded and none is chosen.
				File.WriteAllText(Path.Combine(dir, "plugin.cfg"), "# no plug-ins\n");
				File.WriteAllText(Path.Combine(dir, "ConfApp.exe.config"), "<configuration/>");
				using (FormMain locForm = new FormMain())
				{
					// Resizing and moving must not throw when there is no chosen plug-in panel to
					// lay out.
					Assert.Null(Record.Exception(() =>
					{
						locForm.ClientSize = new Size(500, 300);
						locForm.Location = new Point(40, 40);
					}));
				}
			});
		}

		[Fact]
		public void PluginWhoseServiceDoesNotAnswerIsShownAsNotConnected()
		{
			// A port where nothing answers, so the connection attempt fails.
			RunFormMain(Loopback.DeadPort, (locForm, locDscr) =>
			{
				NotifyIcon locTrayIcon = Field<NotifyIcon>(locForm, "prvTrayIcon");
				// The tray icon switching to the form's error icon marks the failed connection.
				PumpUntil(() => locTrayIcon.Icon == Field<Icon>(locForm, "prvErrorIcon"));
				Assert.False(locDscr.pubConnected);
				Assert.Null(locDscr.pubControlPlugin);
				Assert.True(locDscr.prvUnableToConnectToServerLabel.Visible);
				Assert.Equal("Connection to the WELLAVEX services was lost, trying to reconnect...", locTrayIcon.BalloonTipText);
			});
		}
	}
}
