/*
 * Hosts a set of plugins in one tray-resident window and keeps each plugin's remote connection
 * alive. The constructor loads settings, configures remoting, builds one hidden panel and one list
 * bar item per enabled plugin listed in plugin.cfg, then starts a background thread that tries to
 * connect or re-checks each plugin every second. A two-second UI timer then swaps plugin controls
 * in or out to match the connection flags, updates the status label, and updates the tray icon and
 * balloon. prvConnectionsMutex serialises connection calls between that thread and the UI
 * handlers. Window size, location and the selected plugin are kept per plugin in the settings, and
 * closing the window only hides it to the tray.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using vbAccelerator.Components.ListBarControl;
using System.Reflection;
using System.Runtime.Remoting;
using System.Reflection.Emit;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using Common;

namespace ConfApp
{
	/// <summary>
	/// Most fields here are read both on the UI thread and on the repair thread, which walks the
	/// same list bar items and plugin descriptors.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mmMain;
		private System.Windows.Forms.Panel pMain;
		private System.Windows.Forms.Panel pPlugin;
		private System.Windows.Forms.ImageList ilPlugin;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem miHelp;
		private System.Windows.Forms.MenuItem miAbout;
		private vbAccelerator.Components.ListBarControl.ListBar lbPlugin;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds hosts, per-plugin port, enable flag, size, location and window state, plus the
		/// window's visibility; written back in Dispose.
		/// </summary>
		private ConfAppSettings prvConfAppSettings;
		/// <summary>
		/// Runs prvConnectionAttemtLoop; it is a foreground thread, so the process stays alive
		/// until Dispose clears prvRun and the loop leaves its sleep.
		/// </summary>
		private Thread prvConnectionRepairingThread;
		private DateTime prvLastConnectionAttempt;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// Splash window created by Main before the form is built; every path that closes it also
		/// nulls it, so each later check skips it.
		/// </summary>
		public static StartWindow prvStartWindow = null;

		/// <summary>
		/// Fires every 2000 ms; SynchronizingObject is the form, so Elapsed runs on the UI thread.
		/// </summary>
		private System.Timers.Timer timer1;
		/// <summary>
		/// Guards calls on plugin connections and the connection flags they set; a thread that
		/// already owns a Mutex may wait on it again, but must release it once per wait.
		/// </summary>
		private static Mutex prvConnectionsMutex = new Mutex();
		/// <summary>
		/// True until the constructor has restored the saved size and location; while true,
		/// SizeChanged and LocationChanged store nothing, so the designer's defaults are never
		/// saved. It stays true if no saved plugin entry is found at startup.
		/// </summary>
		private bool prvDisableResize = true;
		/// <summary>
		/// Its icon and balloon text are compared in ShowTipBalloon to tell whether anything
		/// changed since the last check.
		/// </summary>
		private System.Windows.Forms.NotifyIcon prvTrayIcon;
		private System.Windows.Forms.ContextMenu prvTrayIconContextMenu;
		private System.Windows.Forms.MenuItem prvCMItemShow;
		private System.Windows.Forms.MenuItem prvCMItemHide;
		private System.Windows.Forms.MenuItem prvCMItemExit;
		private System.Drawing.Icon prvErrorIcon;

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.MenuItem menuItemClose;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Drawing.Icon prvNormalIcon;

        private static void Log(string s)
        {
            System.IO.FileStream fs = new System.IO.FileStream("C:\\users\\jdoe\\cs.log", System.IO.FileMode.Append, System.IO.FileAccess.Write);
            System.IO.StreamWriter w = new System.IO.StreamWriter(fs, System.Text.Encoding.UTF8);
            w.WriteLine(s);
            w.Close();
        }
        
		public void pubStatusBarEvent(object locSender, StatusBarEventArgs locEvent)
		{
		}
		/// <summary>
		/// prvRun is cleared in Dispose and stops both the repair loop and the timer checks;
		/// prvEndSession is set by WndProc and prvExit by the Exit items, and OnClosing reads both.
		/// </summary>
		bool prvRun = true;
		bool prvEndSession = false;
		bool prvExit = false;

		/// <summary>
		/// Set by the Shown event; until then FormMain_VisibleChanged applies the saved visibility
		/// instead of recording the current one.
		/// </summary>
		public bool prvFirstShown = false;
		public FormMain()
		{
			// The repair thread touches list bar items and plugin panels, and this turns off the
			// WinForms check that would throw on those cross-thread calls.
			CheckForIllegalCrossThreadCalls = false;
			prvErrorIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("ConfApp.ErrorState.ico"), 48, 48);
			prvNormalIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("ConfApp.NormalState.ico"), 48, 48);
			// A null result means no settings could be read, so defaults are created and written
			// at once.
			prvConfAppSettings = (ConfAppSettings)ConfAppSettings.pubReadSettings();
			if(prvConfAppSettings == null)
			{
				prvConfAppSettings = new ConfAppSettings();
				prvConfAppSettings.pubWriteSettings();
			}
			// the constructor sets it to true: the window is active
			prvConfAppSettings.pubVisible = true;
			
			// The tray icon and menu items are created here, so the icon can only be set after
			// this call.
			InitializeComponent();
			prvTrayIcon.Icon = prvNormalIcon;
			
		    // Remoting must be configured before plugins create their connection objects.
		    RemotingConfiguration.Configure("ConfApp.exe.config");
		    // Plugins are loaded before the repair thread starts, because each of its passes walks
		    // the list bar items built here.
		    prvLoadPlugins();
			// The Connections item is disabled in the designer and enabled only once plugins are
			// loaded, since its handler rebuilds them.
			menuItem1.Enabled = true;
			prvConnectionRepairingThread = new Thread(new ThreadStart(prvConnectionAttemtLoop));
			prvConnectionRepairingThread.Start();
			int hostNum = prvConfAppSettings.pubFindHost();
			HostInfo locHost = (HostInfo)prvConfAppSettings.pubHostsInfo[hostNum];
			// -1 means the host has no entry for the current plugin, and then the window keeps its
			// designer bounds.
			int locPluginNum = locHost.pubFindPlugin();
			if(locPluginNum != -1)
			{

				PluginInfo locPluginInfo = (PluginInfo)locHost.pubPluginsInfo[locPluginNum];
				SuspendLayout();
                // The saved state is overwritten with Normal, so the form always starts in Normal
                // state here.
                locPluginInfo.pubWindowState = FormWindowState.Normal;
                this.WindowState = locPluginInfo.pubWindowState;
				// Showing the form raises VisibleChanged before Shown, so FormMain_VisibleChanged
				// copies the saved visibility onto the window instead of the reverse.
				this.Visible = prvConfAppSettings.pubVisible;
				if(Visible)
					Activate();
				if(!prvConfAppSettings.pubVisible && prvStartWindow != null)
				{
					prvStartWindow.Close();
					prvStartWindow = null;
				}
				ClientSize = new Size(locPluginInfo.pubSize.Width, locPluginInfo.pubSize.Height);
				this.Location = new Point(locPluginInfo.pubLocation.X, locPluginInfo.pubLocation.Y);
				// Tracking is enabled only after both size and location are applied, so the events
				// raised while restoring write nothing into the settings.
				prvDisableResize = false;
				ResumeLayout();
				
			}
			
			// The timer starts last, so the first check sees fully built plugins and the restored
			// window.
			timer1.Enabled = true;

		}


		/// <summary>
		/// Shared by the timer and the Reconnect item; it returns false once Dispose has begun, and
		/// then it skips the check.
		/// </summary>
		public bool pubConnectionsMonitoring()
		{
			if(prvRun)
				prvCheckPlugins();
			return prvRun;
			
		}

		/// <summary>
		/// Each pass waits one second first; prvRun is read again after the sleep so no pass starts
		/// once Dispose has cleared it. An exception in one pass does not end the loop.
		/// </summary>
		public void prvConnectionAttemtLoop()
		{
            try
            {
                while (prvRun)
                {
                    Thread.Sleep(1000);
                    if (prvRun)
                    {
                        try
                        {
                            prvRepairConnections();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

		}

		/// <summary>
		/// Both the icon and the balloon are changed only when the icon or the text differs from
		/// the current one. Two normal checks in a row, two seconds apart, therefore show the
		/// balloon only once.
		/// </summary>
		void ShowTipBalloon(bool error, string message)
		{
			Icon locNewIcon = error ? prvErrorIcon : prvNormalIcon;
			if(locNewIcon != prvTrayIcon.Icon || message != prvTrayIcon.BalloonTipText)
			{
				prvTrayIcon.Icon = locNewIcon;
				prvTrayIcon.BalloonTipText = message;
				prvTrayIcon.ShowBalloonTip(0, "Info", message, error ? ToolTipIcon.Error : ToolTipIcon.Info);
			}
		}

		/// <summary>
		/// Matched against the int from pubGetServiceState: -1 empty, 0 normal, 1 service message;
		/// any other value leaves the aggregate state unchanged.
		/// </summary>
		private enum ServersState
		{
			STATE_EMPTY = -1,
			STATE_NORMAL,
			STATE_SERVICE_MSG
		}


		/// <summary>
		/// Runs on the UI thread. For each plugin in the current group it makes the shown control
		/// match the connection flag and collects one tray state for all plugins. A NORMAL result
		/// from a later plugin has no case, so it never resets an earlier EMPTY or SERVICE_MSG;
		/// between those two the last plugin wins. For example, results 1 then -1 end as EMPTY, and
		/// no balloon is shown even though error text was gathered.
		/// </summary>
		private void prvCheckPlugins()
		{
			string locMessage = "WELLAVEX Services are working properly";
			bool balloonError = false;
			string locErrorString = "";
			ServersState serversState = ServersState.STATE_NORMAL;
			if(lbPlugin.Groups.Count == 0)
				return;
			if(lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Count == 0)
				return;
			foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{
				PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
				if(locPluginDscr.pubConnected)
				{
					if(locPluginDscr.pubControlPlugin == null)
					{
						locPluginDscr.prvUnableToConnectToServerLabel.Visible = false;
					
						// GetControl may return null while the plugin is not ready; the label
						// stays visible and the next timer tick asks again.
						Control locControlPlugin = locPluginDscr.pubPluginInstanse.GetControl();
						if(locControlPlugin != null)
						{
							locControlPlugin.Parent = locPluginDscr.pubPanel;
							locControlPlugin.Dock = DockStyle.Fill;
							locPluginDscr.pubControlPlugin = locControlPlugin;
							prvSetStatusBar(locPluginDscr);
							prvSetPlginMenuItems(locPluginDscr);
							// The splash closes only when the plugin now on screen has received
							// its control.
							if(prvStartWindow != null && locPluginDscr.pubPanel.Visible)
							{
								prvStartWindow.Close();
								prvStartWindow = null;
							}
						}
						else
							locPluginDscr.prvUnableToConnectToServerLabel.Visible = true;
					}
					else
					{
						locPluginDscr.pubPluginInstanse.CheckControl();
					}
						

					// Only the visible plugin's status text is refreshed; hidden plugins keep
					// their last text, which the service-message case below reuses.
					if(locPluginDscr.pubPanel.Visible)
						prvSetStatusBar(locPluginDscr);
					

					switch(locPluginDscr.pubConnection.pubGetServiceState())
					{
						case (int)ServersState.STATE_EMPTY:
							serversState = ServersState.STATE_EMPTY;
							break;
						case (int)ServersState.STATE_SERVICE_MSG:
							serversState = ServersState.STATE_SERVICE_MSG;
							// Messages from several plugins are joined: "A" and "B" become "A; B".
							if(locErrorString != "")
								locErrorString += "; ";

							if(locPluginDscr.pubStatusBarArgs != "")
								locErrorString += locPluginDscr.pubStatusBarArgs;
							else
								locErrorString += locPluginDscr.pubConnection.pubGetServiceName() + " server indicated unknown error";
							break;

					}
				}
				else
				{
					if(!locPluginDscr.pubFirstConnectionAttempt)
					{
						// balloonError is passed as the error flag. A lost connection shows the
						// error icon only once the first attempt has completed.
						balloonError = true;
						locMessage = "Connection to the WELLAVEX services was lost, trying to reconnect...";
					}
					// Menus are removed before ReleasePlugin, because they are fetched from the
					// plugin instance. Nulling the control makes the next connected check ask for
					// a new one through GetControl.
					if(locPluginDscr.pubControlPlugin != null)
					{
						prvResetPlginMenuItems(locPluginDscr);
						locPluginDscr.prvUnableToConnectToServerLabel.Visible = true;
						locPluginDscr.prvUnableToConnectToServerLabel.Text = "Connection to the WELLAVEX services was lost, trying to reconnect...";
						locPluginDscr.pubPluginInstanse.ReleasePlugin();
						locPluginDscr.pubControlPlugin = null;
					}	
				}
			}
			// NORMAL shows the message gathered above, EMPTY leaves the tray as it is, and
			// SERVICE_MSG shows the joined error text.
			switch(serversState)
			{
				case ServersState.STATE_NORMAL:
					
					ShowTipBalloon(balloonError, locMessage);
					break;
				case ServersState.STATE_EMPTY:
					break;
				default:
					ShowTipBalloon(true, locErrorString);
					break;
			}
		}

		/// <summary>
		/// Removes menus only while the panel is visible, matching prvSetPlginMenuItems, which
		/// inserts them only then; callers must remove them before hiding a panel.
		/// </summary>
		private void prvResetPlginMenuItems(PluginDescriptor parDscr)
		{
			MenuItem[] locMenuItems = parDscr.pubPluginInstanse.GetMenu();
			if(parDscr.pubPanel.Visible)
			{
				if(locMenuItems != null)
				{
					foreach(MenuItem locPluginMenuItem in locMenuItems)
					{
						mmMain.MenuItems.Remove(locPluginMenuItem);
					}
				}
			}
		}

		/// <summary>
		/// Adds the plugin's menus to the main menu only while its panel is visible;
		/// prvResetPlginMenuItems removes them again.
		/// </summary>
		private void prvSetPlginMenuItems(PluginDescriptor parDscr)
		{
			if(parDscr.pubPanel.Visible)
			{
				MenuItem[] locMenuItems = parDscr.pubPluginInstanse.GetMenu();
				if(locMenuItems != null)
				{
					int locHelpIndex = mmMain.MenuItems.IndexOf(miHelp);
					for(int i = 0; i < locMenuItems.Length; i++)
					{
						// Every item is inserted at the same index just before Help, so plugin
						// menus appear before Help, with later items ahead of earlier ones. An item
						// already there stays: Mono, unlike .NET, would hold it twice.
						if(!mmMain.MenuItems.Contains(locMenuItems[i]))
							mmMain.MenuItems.Add(locHelpIndex, locMenuItems[i]);
					}
				}
			}
		}

		/// <summary>
		/// Runs on the repair thread. Disconnected plugins get a connect attempt; connected ones
		/// get a liveness check, and a false result makes the next prvCheckPlugins take their
		/// control down.
		/// </summary>
		private void prvRepairConnections()
		{
			if(lbPlugin.Groups.Count == 0)
				return;
			if(lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Count == 0)
				return;
			int locHostNum = prvConfAppSettings.pubFindHost();
			HostInfo locHost = (HostInfo)prvConfAppSettings.pubHostsInfo[locHostNum];
			foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{
				PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
				if(!locPluginDscr.pubConnected)
				{
					int locPluginNum = locHost.pubFindPlugin(locPluginDscr.pubPluginName);
					PluginInfo locPluginInfo = (PluginInfo)locHost.pubPluginsInfo[locPluginNum];
					if(locPluginDscr.pubURI == null)
					{
						// A missing port takes the connection's default, written into the settings
						// so it is saved with them.
						if(locPluginInfo.pubPort == null)
                            locPluginInfo.pubPort = locPluginDscr.pubConnection.pubGetDefaultPort();
                        
						locPluginDscr.pubURI = "tcp://" + locHost.pubName + ":" + locPluginInfo.pubPort;
					}

					// The mutex is held only around the connect call, and it is released on both
					// the failure and the success path.
					prvConnectionsMutex.WaitOne();
					try
					{

                        locPluginDscr.pubConnection.pubConnectToLoggerServer(locPluginDscr.pubURI);               

					}
					catch(Exception locEx)
					{
						locPluginDscr.pubConnected = false;
						// continue skips the flag reset at the end of the loop, so the flag is
						// cleared here as well.
						locPluginDscr.pubFirstConnectionAttempt = false;
						prvConnectionsMutex.ReleaseMutex();
						continue;
					}
					locPluginDscr.pubConnected = true;
					prvConnectionsMutex.ReleaseMutex();
					// The visibility notice, which also inserts menus, runs outside the mutex; if
					// it throws, the plugin is marked disconnected and the next pass connects
					// again.
					try
					{
					if(locPluginDscr.pubPanel.Visible)
					{
					prvPluginVisibleChanged(locPluginDscr, true);
					}
					else
					{
						prvPluginVisibleChanged(locPluginDscr, false);
					}
					}
					catch{
							 locPluginDscr.pubConnected = false;
				
						 }					
			}
				else
				{
					prvConnectionsMutex.WaitOne();
					try
					{
						locPluginDscr.pubConnected = locPluginDscr.pubConnection.pubCheckConnection();
					}
					finally
					{
						prvConnectionsMutex.ReleaseMutex();
					}
				}
				// After its first pass a plugin that is still disconnected turns the tray state
				// into an error.
				locPluginDscr.pubFirstConnectionAttempt = false;
			}
		}

		/// <summary>
		/// Callers hold prvConnectionsMutex. Disconnect and detach are tried separately, so detach
		/// still runs when disconnect throws, and the flag is cleared either way.
		/// </summary>
		private void prvResetConnections()
		{
			if(lbPlugin.Groups.Count == 0)
				return;
			if(lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Count == 0)
				return;
			foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{
				PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
				if(locPluginDscr.pubConnected)
				{
					try
					{
						locPluginDscr.pubConnection.pubDisconnectFromLoggerServer();
					}
					catch
					{
					}
					try
					{
						locPluginDscr.pubConnection.pubDetachFromPlugin();
					}
					catch
					{
					}
					locPluginDscr.pubConnected = false;
				}
			}
		}
		/// <summary>
		/// Create plugin descriprion info
		/// </summary>
		/// <param name="parPluginCount">Plugin number</param>
		/// <param name="parPluginString">Plugin name string</param>
		/// <returns></returns>
		private PluginDescriptor prvCreatePluginDescriptor(int parPluginCount, string parPluginString)
		{
			bool locConnected = false;
			Assembly locAssembly;
			locAssembly = Assembly.Load(parPluginString);
			IPlugin locPluginInstanse = locAssembly.CreateInstance(parPluginString + ".CPlugin") as IPlugin;
			locAssembly = Assembly.Load(parPluginString + "Connection");
			IConnection locConnectionInstanse = locAssembly.CreateInstance(parPluginString + "Connection." + parPluginString + "Connection") as IConnection;
			Icon locIcon = locPluginInstanse.GetIcon();
			if(locIcon != null)
				ilPlugin.Images.Add(locIcon);
					
			// All plugin panels fill pPlugin on top of each other; only the selected one is made
			// visible.
			Panel locPanel = new Panel();
			locPanel.Parent = pPlugin;
			locPanel.Dock = DockStyle.Fill;
			locPanel.Visible = false;
			System.Windows.Forms.Label locLabel = new System.Windows.Forms.Label();
				locLabel.Location = new System.Drawing.Point(10, 10);
				locLabel.Name = "prvUnableToConnectToServerLabel";
				locLabel.Size = new System.Drawing.Size(300, 25);
				locLabel.TabIndex = 0;
				locLabel.Text = "Connecting to " + parPluginString + " plugin on the server ...";
				// locConnected is always false here, so the "connecting" label starts visible.
				locLabel.Visible = !locConnected;
			locPanel.Controls.Add(locLabel);

			// A control returned this early is kept, and prvCheckPlugins then calls CheckControl
			// on it instead of asking for a new one.
			Control locControl = locPluginInstanse.GetControl();
			if(locControl != null)
			{
				locControl.Parent = locPanel;
				locControl.Dock = DockStyle.Fill;
			}
			PluginDescriptor locPluginDscr = new PluginDescriptor();
					locPluginDscr.pubConnection = locConnectionInstanse;
					locPluginDscr.pubConnected = locConnected;
					locPluginDscr.pubPluginCount = parPluginCount;
					locPluginDscr.pubPluginInstanse = locPluginInstanse;
					locPluginDscr.pubPluginName = parPluginString;
					locPluginDscr.pubPanel = locPanel;
					// The panel's Tag points back to its descriptor, just as each list bar item's
					// Tag does.
					locPluginDscr.pubPanel.Tag = locPluginDscr;
					locPluginDscr.prvUnableToConnectToServerLabel = locLabel;
					locPluginDscr.pubControlPlugin = locControl;
					locPluginDscr.pubFirstConnectionAttempt = true;
					return locPluginDscr;
		}
		/// <summary>
		/// Before the first Shown the saved visibility is imposed on the window; after it, the
		/// settings follow the window. The selected plugin is then told about the change under the
		/// mutex.
		/// </summary>
		public void FormMain_VisibleChanged(object sender, System.EventArgs e)
		{
			if(prvFirstShown)
				prvConfAppSettings.pubVisible = this.Visible;
			else
				this.Visible = prvConfAppSettings.pubVisible;
			if(this.Visible)
				Activate();
			prvConnectionsMutex.WaitOne();
			prvPluginVisibleChanged(this.Visible);
			prvConnectionsMutex.ReleaseMutex();
		}

		/// <summary>
		/// Only a connected plugin with a connection is told. Its menus are added again, and the
		/// Contains check in prvSetPlginMenuItems prevents duplicates.
		/// </summary>
		private void prvPluginVisibleChanged(PluginDescriptor parDscr, bool parVisible)
		{
			if(parDscr.pubConnected)
			{
				if(parDscr.pubConnection != null)
				{
					parDscr.pubConnection.pubPluginVisibleChanged(parVisible);
					prvSetPlginMenuItems(parDscr);
				}
			}

		}
		/// <summary>
		/// Only the first selected item in the current group is told; the loop stops there.
		/// </summary>
		private void prvPluginVisibleChanged(bool parVisible)
		{

			foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{
				PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
				if(locBarItem.Selected)
				{
					prvPluginVisibleChanged(locPluginDscr, parVisible);
					break;
				}
			}
		}


		/// <summary>
		/// Tears down every plugin in the current group: clears its Tag, removes its menus while
		/// the panel is still visible, releases the plugin and detaches its panel and control. It
		/// then removes group 0, the single group that prvLoadPlugins adds.
		/// </summary>
		private void prvResetPlugins()
		{
			foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{				
				PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
				locBarItem.Tag = null;
				prvResetPlginMenuItems(locPluginDscr);
				locPluginDscr.prvUnableToConnectToServerLabel.Visible = true;
				locPluginDscr.prvUnableToConnectToServerLabel.Text = "Connection to the WELLAVEX services was lost, trying to reconnect...";
				locPluginDscr.pubPluginInstanse.ReleasePlugin();
				locPluginDscr.pubPanel.Controls.Remove(locPluginDscr.prvUnableToConnectToServerLabel);
				locPluginDscr.pubPanel.Parent = null;
				locPluginDscr.pubPanel = null;
				if(locPluginDscr.pubControlPlugin != null)
				{
					locPluginDscr.pubControlPlugin.Parent = null;
					locPluginDscr.pubControlPlugin = null;

				}	
			}
			lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Clear();
			lbPlugin.Groups.RemoveAt(0);
		}

		/// <summary>
		/// Adds a group named after the host and reads plugin.cfg line by line, skipping blank and
		/// '#' lines. Each listed plugin is marked present, and enabled ones get a descriptor and
		/// list bar item. The plugin saved as the host's current one is selected, or the first
		/// enabled plugin if none is saved. Connections are then cross-attached to the plugins that
		/// ask for them.
		/// </summary>
		private void prvLoadPlugins()
		{
			lbPlugin.Groups.Add(prvConfAppSettings.pubHostName);
			// Reloading after a settings change subscribes again, so the old subscription goes first.
			lbPlugin.ItemClicked -= new ItemClickedEventHandler(OnItemClicked);
			lbPlugin.ItemClicked += new ItemClickedEventHandler(OnItemClicked);
			StreamReader locPluginNames = new StreamReader("plugin.cfg");
			
			string locPluginString = locPluginNames.ReadLine();
			prvLastConnectionAttempt = DateTime.Now;
			PluginDescriptor locSelectedPluginDscr = null;
			bool locActiveWindow = false;
			int hostNum = prvConfAppSettings.pubFindHost();
			HostInfo locHost = (HostInfo)prvConfAppSettings.pubHostsInfo[hostNum];
			ListBarItem locListBarItem = null;
			// Counts every line, comments and blanks included, so pubPluginCount is the zero-based
			// line position: for "# c", "A", "B", A gets 1 and B gets 2.
			int locPluginDscrNum = 0;
			while(locPluginString != null)
			{
				if(locPluginString != "" && locPluginString[0] != '#')
				{
					int locPluginNum = locHost.pubFindPlugin(locPluginString);
					((PluginInfo)locHost.pubPluginsInfo[locPluginNum]).pubSetPresent(true);
					if(((PluginInfo)locHost.pubPluginsInfo[locPluginNum]).pubEnable)
					{
						locSelectedPluginDscr = prvCreatePluginDescriptor(locPluginDscrNum, locPluginString);
						if(locSelectedPluginDscr != null)
						{
							// A plugin without an icon uses image 0, which is the first image
							// added, if any.
							int locIconIndex = locSelectedPluginDscr.pubPluginInstanse.GetIcon() != null ? ilPlugin.Images.Count - 1 : 0;
							string locPluginCaption = locSelectedPluginDscr.pubPluginInstanse.GetCaption();
							locListBarItem = lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Add(locPluginCaption, locIconIndex);
							locListBarItem.Tag = locSelectedPluginDscr;
						}
						if(locHost.pubPluginName == null)
						{
							locHost.pubPluginName = locPluginString;
							locSelectedPluginDscr.pubPanel.Visible = true;
							locActiveWindow = true;
							locListBarItem.Selected = true;
						}
						else if(locHost.pubPluginName == locPluginString)
						{
							locSelectedPluginDscr.pubPanel.Visible = true;
							locActiveWindow = true;
							locListBarItem.Selected = true;
						}
					}
				}
				locPluginString = locPluginNames.ReadLine();
				locPluginDscrNum++;
			}
			locPluginNames.Close();

			// For each descriptor X, every other plugin whose NeedThisConnection("XConnection") is
			// true gets X's connection attached. New descriptors start disconnected, so each
			// connection is also attached to its own plugin.
			foreach(ListBarItem locConnectionBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{
				PluginDescriptor locConnectionDscr = locConnectionBarItem.Tag as PluginDescriptor;
				foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
				{
					PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
					if(locPluginDscr != locConnectionDscr)
					{
						if(locPluginDscr.pubPluginInstanse.NeedThisConnection(locConnectionDscr.pubPluginName + "Connection"))
						{
							locConnectionDscr.pubConnection.pubAttachToPlugin(locPluginDscr.pubPluginInstanse);
						}
					}
				}
				if(!locConnectionDscr.pubConnected)
				{
					locConnectionDscr.pubConnection.pubAttachToPlugin(locConnectionDscr.pubPluginInstanse);
				}
			}
			// If the saved plugin was not among the enabled ones, the last descriptor created is
			// selected, since the loop overwrote locSelectedPluginDscr and locListBarItem on each
			// enabled line.
			if(locSelectedPluginDscr != null)
			{
				if(!locActiveWindow)
				{
					locHost.pubPluginName = locSelectedPluginDscr.pubPluginName;
					locSelectedPluginDscr.pubPanel.Visible = true;
					locActiveWindow = true;
					locListBarItem.Selected = true;
				}
			
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Settings are written first. Clearing prvRun stops further timer checks and ends the
			// repair loop after its sleep, and connections are closed while holding the mutex so
			// no connect runs at the same time.
			prvConfAppSettings.pubWriteSettings();
			prvRun = false;
			prvConnectionsMutex.WaitOne();
			prvResetConnections();
			if(disposing)
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			prvConnectionsMutex.ReleaseMutex();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.mmMain = new System.Windows.Forms.MainMenu(this.components);
			this.miFile = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemClose = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.pMain = new System.Windows.Forms.Panel();
			this.pPlugin = new System.Windows.Forms.Panel();
			this.lbPlugin = new vbAccelerator.Components.ListBarControl.ListBar();
			this.ilPlugin = new System.Windows.Forms.ImageList(this.components);
			this.timer1 = new System.Timers.Timer();
			this.prvTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.prvTrayIconContextMenu = new System.Windows.Forms.ContextMenu();
			this.prvCMItemShow = new System.Windows.Forms.MenuItem();
			this.prvCMItemHide = new System.Windows.Forms.MenuItem();
			this.prvCMItemExit = new System.Windows.Forms.MenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.pMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mmMain
			// 
			this.mmMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFile,
            this.miHelp});
			// 
			// miFile
			// 
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2,
            this.menuItemClose,
            this.menuItem3,
            this.miExit});
			this.miFile.Text = "&File";
			// 
			// menuItem1
			// 
			this.menuItem1.Enabled = false;
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Connections...";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Reconnect";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click_1);
			// 
			// menuItemClose
			// 
			this.menuItemClose.Index = 2;
			this.menuItemClose.Text = "Close &window";
			this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 4;
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// miHelp
			// 
			this.miHelp.Index = 1;
			this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miAbout});
			this.miHelp.Text = "&Help";
			// 
			// miAbout
			// 
			this.miAbout.Index = 0;
			this.miAbout.Text = "&About WELLAVEX Logger Integration Utility...";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// pMain
			// 
			this.pMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pMain.Controls.Add(this.pPlugin);
			this.pMain.Controls.Add(this.lbPlugin);
			this.pMain.Location = new System.Drawing.Point(0, 4);
			this.pMain.Name = "pMain";
			this.pMain.Size = new System.Drawing.Size(753, 360);
			this.pMain.TabIndex = 4;
			// 
			// pPlugin
			// 
			this.pPlugin.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pPlugin.Location = new System.Drawing.Point(96, 0);
			this.pPlugin.Name = "pPlugin";
			this.pPlugin.Size = new System.Drawing.Size(657, 360);
			this.pPlugin.TabIndex = 1;
			// 
			// lbPlugin
			// 
			this.lbPlugin.AllowDragGroups = true;
			this.lbPlugin.AllowDragItems = true;
			this.lbPlugin.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbPlugin.DrawStyle = vbAccelerator.Components.ListBarControl.ListBarDrawStyle.ListBarDrawStyleNormal;
			this.lbPlugin.LargeImageList = this.ilPlugin;
			this.lbPlugin.Location = new System.Drawing.Point(0, 0);
			this.lbPlugin.Name = "lbPlugin";
			this.lbPlugin.SelectOnMouseDown = false;
			this.lbPlugin.Size = new System.Drawing.Size(96, 360);
			this.lbPlugin.SmallImageList = this.ilPlugin;
			this.lbPlugin.TabIndex = 2;
			this.lbPlugin.ToolTip = null;
			// 
			// ilPlugin
			// 
			this.ilPlugin.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ilPlugin.ImageSize = new System.Drawing.Size(48, 48);
			this.ilPlugin.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timer1
			// 
			this.timer1.SynchronizingObject = this;
			this.timer1.Interval = 2000;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			// 
			// prvTrayIcon
			// 
			this.prvTrayIcon.BalloonTipText = "BalloonTipText";
			this.prvTrayIcon.BalloonTipTitle = "BalloonTipTitile";
			this.prvTrayIcon.ContextMenu = this.prvTrayIconContextMenu;
			this.prvTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("prvTrayIcon.Icon")));
			this.prvTrayIcon.Text = "WELLAVEX Logger Status";
			this.prvTrayIcon.Visible = true;
			this.prvTrayIcon.DoubleClick += new System.EventHandler(this.prvTrayIcon_DoubleClick);
			// 
			// prvTrayIconContextMenu
			// 
			this.prvTrayIconContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.prvCMItemShow,
            this.prvCMItemHide,
            this.prvCMItemExit});
			// 
			// prvCMItemShow
			// 
			this.prvCMItemShow.Index = 0;
			this.prvCMItemShow.Text = "Show Integration Utility";
			this.prvCMItemShow.Click += new System.EventHandler(this.Show_Click);
			// 
			// prvCMItemHide
			// 
			this.prvCMItemHide.Index = 1;
			this.prvCMItemHide.Text = "Hide Integration Utility";
			this.prvCMItemHide.Click += new System.EventHandler(this.Hide_Click);
			// 
			// prvCMItemExit
			// 
			this.prvCMItemExit.Index = 2;
			this.prvCMItemExit.Text = "Exit Integration Utility";
			this.prvCMItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.AutoSize = false;
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolStrip1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStrip1.Location = new System.Drawing.Point(0, 367);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(753, 21);
			this.toolStrip1.TabIndex = 5;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(0, 0);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(753, 388);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.pMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(111, 111);
			this.Menu = this.mmMain;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "WELLAVEX Logger Integration Utility";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
			this.Shown += new System.EventHandler(this.FormMain_Shown);
			this.VisibleChanged += new System.EventHandler(this.FormMain_VisibleChanged);
			this.LocationChanged += new System.EventHandler(this.FormMain_LocationChanged);
			this.pMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Allows one instance per named event: if the event already exists, the other instance's
		/// window is found by its title, which must match the Text set in InitializeComponent, and
		/// restored.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			const int SW_RESTORE = 9;
			string locConfAppName = "IntegrationUtilityIsRunning";
			try
			{
				EventWaitHandle.OpenExisting(locConfAppName);
				int locHandle = Win32.FindWindow(null,"WELLAVEX Logger Integration Utility");
				Win32.ShowWindow(locHandle, SW_RESTORE);
			}
			catch(System.Threading.WaitHandleCannotBeOpenedException)
			{
				// The handle stays open for the whole run, so later launches find it; it is closed
				// after Application.Run returns.
				EventWaitHandle locMySem = new EventWaitHandle(true, EventResetMode.ManualReset, locConfAppName);

				prvStartWindow = new StartWindow();
				prvStartWindow.Show();
				// Lets the splash paint before the constructor loads plugins.
				Application.DoEvents();
				FormMain locAppForm = new FormMain();
				Application.Run(locAppForm);
				locMySem.Close();

			}
			

		}
		/// <summary>
		/// For each item, menus are removed before the panel's visibility changes, because removal
		/// only happens while a panel is visible; the newly shown plugin then gets its menus. The
		/// clicked plugin becomes the host's current plugin, and the window takes its saved size.
		/// </summary>
		private void OnItemClicked(object sender, ItemClickedEventArgs e)
		{
			if(prvStartWindow != null)
			{
				prvStartWindow.Close();
				prvStartWindow = null;
			}
			foreach(ListBarItem locBarItem in lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items)
			{				
				PluginDescriptor locPluginDscr = locBarItem.Tag as PluginDescriptor;
					prvResetPlginMenuItems(locPluginDscr);
				
				locPluginDscr.pubPanel.Visible = locBarItem.Selected;
					prvSetPlginMenuItems(locPluginDscr);
				
				if(!locPluginDscr.pubPanel.Visible)
					prvPluginVisibleChanged(locPluginDscr, false);
				else
					prvPluginVisibleChanged(locPluginDscr, true);
				
				if(locBarItem.Selected)
				{
					int locHostNum = prvConfAppSettings.pubFindHost();
					HostInfo locHost = (HostInfo)prvConfAppSettings.pubHostsInfo[locHostNum];
					locHost.pubPluginName = locPluginDscr.pubPluginName;
					int locPluginNum = locHost.pubFindPlugin();
					if(locPluginNum != -1)
					{
						PluginInfo locPluginInfo = (PluginInfo)locHost.pubPluginsInfo[locPluginNum];
						this.ClientSize = new System.Drawing.Size(locPluginInfo.pubSize.Width, locPluginInfo.pubSize.Height);
					}
					prvSetStatusBar(locPluginDscr);
				}
			}
		}
		/// <summary>
		/// Asks for the status text under the mutex; if the call throws, the label is set to an
		/// empty string and pubStatusBarArgs keeps its old value.
		/// </summary>
		private void prvSetStatusBar(PluginDescriptor parDscr)
		{
			string locStatusBarArgs = "";
			prvConnectionsMutex.WaitOne();
			if(parDscr.pubConnected)
			{
				if(parDscr.pubConnection != null)
				{
					try
					{
						locStatusBarArgs = parDscr.pubConnection.pubGetStatusBarArgs().pubString;
						parDscr.pubStatusBarArgs = locStatusBarArgs;
									
					}
					catch
					{
					}
					toolStripLabel1.Text = locStatusBarArgs;
				}
			}
			prvConnectionsMutex.ReleaseMutex();
		}

		/// <summary>
		/// OnClosing cancels this close and hides the window, so the item sends it to the tray.
		/// </summary>
		private void menuItemClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Builds one "name: version" line per plugin, such as "Foo: 1.2", for the About dialog.
		/// </summary>
		private void miAbout_Click(object sender, System.EventArgs e)
		{
			if(lbPlugin.Groups.Count == 0)
				return;
			if(lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Count == 0)
				return;
			int locPluginsNumber = lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items.Count;
			string[] locPluginsData = new string[locPluginsNumber];
			for(int i = 0; i < locPluginsNumber; i++)
			{
				PluginDescriptor locPluginDscr = (PluginDescriptor)lbPlugin.Groups[lbPlugin.SelectedGroup.Key].Items[i].Tag;
				locPluginsData[i] = locPluginDscr.pubPluginName + ": " + locPluginDscr.pubPluginInstanse.GetVersion();
			}
			FormAbout frmAbout = new FormAbout(locPluginsData);
			frmAbout.ShowDialog();
		}

		/// <summary>
		/// Size is stored only in Normal state, after restore, while visible and with positive
		/// sizes; in any other state after restore only the window state is recorded, so a maximize
		/// keeps the last Normal size.
		/// </summary>
		private void FormMain_SizeChanged(object sender, System.EventArgs e)
		{
			int locHostNum = prvConfAppSettings.pubFindHost();
			HostInfo locHost = (HostInfo)prvConfAppSettings.pubHostsInfo[locHostNum];
			int locPluginNum = locHost.pubFindPlugin();
			if(locPluginNum == -1)
				return;
			PluginInfo locPluginInfo = (PluginInfo)locHost.pubPluginsInfo[locPluginNum];

			if(this.WindowState == FormWindowState.Normal &&
				!prvDisableResize && this.Visible && ClientSize.Height > 0 && ClientSize.Width > 0)
			{
				locPluginInfo.pubSize.Height = this.ClientSize.Height;
				locPluginInfo.pubSize.Width = this.ClientSize.Width;
				locPluginInfo.pubWindowState = this.WindowState;
			}
			else if(this.WindowState != FormWindowState.Normal && !prvDisableResize)
			{
				locPluginInfo.pubWindowState = this.WindowState;
			}
		}

		/// <summary>
		/// Location is stored only when both coordinates are above zero, so a window at x = 0 or at
		/// a negative position is not recorded.
		/// </summary>
		private void FormMain_LocationChanged(object sender, System.EventArgs e)
		{
			int locHostNum = prvConfAppSettings.pubFindHost();
			HostInfo locHost = (HostInfo)prvConfAppSettings.pubHostsInfo[locHostNum];
			int locPluginNum = locHost.pubFindPlugin();
			if(locPluginNum == -1)
				return;
			PluginInfo locPluginInfo = (PluginInfo)locHost.pubPluginsInfo[locPluginNum];
			if(this.WindowState == FormWindowState.Normal 
				&& !prvDisableResize && this.Visible && Location.X > 0 && Location.Y > 0)
			{
				locPluginInfo.pubLocation.X = Location.X;
				locPluginInfo.pubLocation.Y = Location.Y;
				locPluginInfo.pubWindowState = this.WindowState;
			}
			else if(this.WindowState != FormWindowState.Normal && !prvDisableResize)
			{
				locPluginInfo.pubWindowState = this.WindowState;
			}
		}

		/// <summary>
		/// On OK with changes, connections are closed and the edited host and plugin values are
		/// copied into the settings. The plugins are then rebuilt from plugin.cfg, all while
		/// holding the mutex.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			ConnectionConfig locDialog = new ConnectionConfig(prvConfAppSettings);
			locDialog.ShowDialog();
			if(locDialog.pubOK && locDialog.pubWasChanged)
			{
				prvConnectionsMutex.WaitOne();
				prvResetConnections();
				TreeNode locHostNode = locDialog.pubPluginTreeView.Nodes[0];
				HostInfo locHost = (HostInfo)locHostNode.Tag;
				int locHostNum = prvConfAppSettings.pubFindHost(locHost.pubName);
				HostInfo locPrevHostInfo = (HostInfo)prvConfAppSettings.pubHostsInfo[locHostNum];
				if(locHost.pubIsChanged())
				{
					// Both the stored name and address take the edited address, and the current
					// host name follows if it matched the dialog host's name.
					locPrevHostInfo.pubName = locHost.pubAddress;
					locPrevHostInfo.pubAddress = locHost.pubAddress;
					if(prvConfAppSettings.pubHostName == locHost.pubName)
						prvConfAppSettings.pubHostName = locHost.pubAddress;
				}
				for(int locPluginNum = 0; locPluginNum < locHostNode.Nodes.Count; ++locPluginNum)
				{
					PluginInfo locPluginNode = (PluginInfo)locHostNode.Nodes[locPluginNum].Tag;
					if(locPluginNode.pubIsChanged())
					{
						int locPrevPluginNum = locPrevHostInfo.pubFindPlugin(locPluginNode.pubName);
						PluginInfo locPluginInfo = (PluginInfo)locPrevHostInfo.pubPluginsInfo[locPrevPluginNum];
						locPluginInfo.pubPort = locPluginNode.pubPort;
						locPluginInfo.pubEnable = locPluginNode.pubEnable;
					}
				}

				prvResetPlugins();
				prvLoadPlugins();
				prvConnectionsMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Runs an immediate check of controls and tray state; connect attempts themselves come
		/// from the repair thread.
		/// </summary>
		private void menuItem2_Click_1(object sender, System.EventArgs e)
		{
			pubConnectionsMonitoring();
		}

		private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			pubConnectionsMonitoring();
		}

		private void Show_Click(object sender, System.EventArgs e)
		{
			this.Visible = true;
			prvConfAppSettings.pubVisible = this.Visible;
			if(this.Visible)
				Activate();
		}

		/// <summary>
		/// The setting is stored before hiding, because VisibleChanged stores only after the first
		/// Shown.
		/// </summary>
		private void Hide_Click(object sender, System.EventArgs e)
		{
			prvConfAppSettings.pubVisible = false;
			this.Visible = false;
		}

		/// <summary>
		/// prvExit makes OnClosing let the exit through, and the tray icon is hidden so it does not
		/// stay behind after exit.
		/// </summary>
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			prvExit = true;
			prvTrayIcon.Visible = false;
			Application.Exit();
		}

		private void prvTrayIcon_DoubleClick(object sender, System.EventArgs e)
		{
			this.Visible = !this.Visible;
			prvConfAppSettings.pubVisible = this.Visible;
			if(this.Visible)
				Activate();
		}

		[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// WM_QUERYENDSESSION arrives when Windows asks to end the session; the flag lets the
			// following close go ahead.
			const int WM_QUERYENDSESSION = 0x0011;	
			if(m.Msg == WM_QUERYENDSESSION)
				prvEndSession = true;

			// let the base class wind proc handle the message
			base.WndProc(ref m);
		}
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Closing the window only hides it to the tray. The close is cancelled unless Windows
			// is ending the session, so the real way out is Application.Exit from the Exit menu
			// items. Mono's Application.Exit raises Closing as well (.NET raises only FormClosing),
			// so an Exit passes untouched.
			if(prvExit)
				return;
			if(!prvEndSession)
				e.Cancel = true;
			// Visibility is stored as hidden in both cases, so a session-end close saves the
			// window as hidden.
			this.Visible = false;
			prvConfAppSettings.pubVisible = this.Visible;
		}

		private void FormMain_Shown(object sender, System.EventArgs e)
		{
			prvFirstShown = true;
		}


		/// <summary>
		/// Per-plugin state, reached through the list bar item's Tag and the panel's Tag.
		/// pubConnected is volatile because the repair thread writes it and the UI thread reads it.
		/// pubStatusBarArgs starts empty, and the empty string means no status text yet.
		/// </summary>
		public class PluginDescriptor
		{
			public int pubPluginCount;
			public string pubPluginName;
			public IPlugin pubPluginInstanse;
			public IConnection pubConnection;
			public volatile bool pubConnected;
			public MenuItem[] pubAdditionalMenuItems;
			public Panel pubPanel;
			public System.Windows.Forms.Label prvUnableToConnectToServerLabel;
			public Control pubControlPlugin;
			public string pubStatusBarArgs = "";
			public string pubURI;
			public bool pubFirstConnectionAttempt;
		}
	}
}
