using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Common;
using ConfigPluginTypes;
using LoggerPluginTypes;

namespace LoggerPlugin
{
    /// <summary>
    /// Plug-in entry object. The logger's getters and the configuration go to a LoggerConfigKeeper;
    /// the meters are built from its snapshots and follow the logger's events. Events and
    /// configuration notices arrive on remoting threads and are passed to the UI thread.
    /// </summary>
    public class CPlugin : MarshalByRefObject, IPlugin, ILoggerPluginControl, IReflectionEvent, IConfigPluginControl, IConfigNotificator
    {
        private LoggerConfigKeeper prvKeeper = new LoggerConfigKeeper();
        private LoggerConfigKeeper.ConfigSnapshot prvConfig = null;
        private CControl prvControl = null;
        private IConnection prvLoggerPluginConnection = null;
        private MenuItem[] prvMenuItems = null;

        #region IPlugin Members

        /// <summary>
        /// Builds a new control on every call once the keeper is ready; null until then, and
        /// FormMain asks again.
        /// </summary>
        public Control GetControl()
        {
            LoggerConfigKeeper.ConfigSnapshot locConfig = prvKeeper.ExtractConfig();
            LoggerConfigKeeper.StatusInfo locStatus = prvKeeper.ExtractStatus();
            if (locConfig == null || locStatus == null)
                return null;

            CControl locControl = new CControl();
            locControl.LineTriggerLevelChanged += (sender, channel, line, global_line, value) =>
                prvKeeper.UpdateConfigParameter(prvLineSection(global_line), "TriggerLevel", ((int)Math.Round(value)).ToString());
            locControl.LineRecordingModeChanged += (sender, channel, line, global_line, voxmode) =>
                prvKeeper.UpdateConfigParameter(prvLineSection(global_line), "Mode", Utils.ExpandLineRecordingMode(voxmode));
            locControl.LineNameChanged += (sender, channel, line, global_line, name) =>
                prvKeeper.UpdateConfigParameter(prvLineSection(global_line), "ChannelName", name);

            locControl.SetLoggerModel(locStatus.loggerModel);
            locControl.SetServiceVersion(locStatus.serviceVer);
            locControl.SetAdapterVersion(locStatus.adapterVer);
            locControl.SetDriverVersion(locStatus.driverVer);
            locControl.SetFirmwareVersion(locStatus.firmwareVer);
            locControl.SetHardwareVersion(locStatus.hardwareVer);

            prvControl = locControl;
            prvConfig = null;
            prvApplyConfig(locConfig);
            return prvControl;
        }

        public string GetCaption()
        {
            return ("Real Time Logger");
        }

        public Icon GetIcon()
        {
            // The resource name must match the embedded icon's namespace path.
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("LoggerPlugin.LoggerPlugin.ico"), 48, 48);
        }

        /// <summary>
        /// The views of CControl. The same items are returned on every call, as FormMain removes
        /// them by instance; none until a control exists.
        /// </summary>
        public MenuItem[] GetMenu()
        {
            if (prvControl == null)
                return null;
            if (prvMenuItems == null)
            {
                MenuItem locLines = new MenuItem("&Lines");
                MenuItem locStatus = new MenuItem("&Status");
                MenuItem locMultiPage = new MenuItem("&Tab per Channel");
                MenuItem locSinglePage = new MenuItem("&All Lines on One Page");
                locLines.RadioCheck = locStatus.RadioCheck = locMultiPage.RadioCheck = locSinglePage.RadioCheck = true;
                locLines.Checked = locMultiPage.Checked = true;
                locLines.Click += (sender, e) => { prvControl.SetViewMode(CControl.ViewMode.Lines); locLines.Checked = true; locStatus.Checked = false; };
                locStatus.Click += (sender, e) => { prvControl.SetViewMode(CControl.ViewMode.Status); locLines.Checked = false; locStatus.Checked = true; };
                locMultiPage.Click += (sender, e) => { prvControl.SetLinesViewMode(CControl.LinesViewMode.MultiPage); locMultiPage.Checked = true; locSinglePage.Checked = false; };
                locSinglePage.Click += (sender, e) => { prvControl.SetLinesViewMode(CControl.LinesViewMode.SinglePage); locMultiPage.Checked = false; locSinglePage.Checked = true; };
                prvMenuItems = new MenuItem[] { new MenuItem("&View", new MenuItem[] { locLines, locStatus, new MenuItem("-"), locMultiPage, locSinglePage }) };
            }
            return prvMenuItems;
        }

        public void ReleasePlugin()
        {
            if (prvControl != null)
            {
                prvControl.Dispose();
                prvControl = null;
                prvMenuItems = null;
            }
        }

        public bool NeedThisConnection(string parConnectionName)
        {
            return parConnectionName == "ConfigPluginConnection";
        }

        /// <summary>
        /// Runs on the UI thread; a snapshot that cannot be read keeps the current view.
        /// </summary>
        public void CheckControl()
        {
            prvApplyConfig(prvKeeper.ExtractConfig());
        }

        public string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public void Connected(string parConnectionName)
        {
            // The keeper got the configuration in pubSetLoggerConfigInterface; the control
            // follows it with the next CheckControl.
        }

        #endregion

        #region ILoggerPluginControl Members

        public IReflectionEvent pubGetIReflectionEventInterface()
        {
            return this;
        }

        public void pubSetReflectionControlInterface(IReflectionControl parReflectionControl)
        {
            prvKeeper.SetLineReflection(parReflectionControl);
        }

        public void pubSetCommonInterface(ICommon parICommon)
        {
            prvKeeper.SetCommonConfig(parICommon);
        }

        public void pubValidate()
        {
            if (prvControl != null)
                prvControl.Validate();
        }

        public void SetLoggerPluginConnection(IConnection conn)
        {
            prvLoggerPluginConnection = conn;
        }

        #endregion

        #region IConfigPluginControl and IConfigNotificator Members

        public void pubSetLoggerConfigInterface(ILoggerConfig parILoggerConfig)
        {
            prvKeeper.SetLoggerConfig(parILoggerConfig);
        }

        public void pubCheckConfiguration()
        {
            // The logger plug-in has no settings of its own to check.
        }

        public void pubNewConfigurationEvent(ConfigurationEventArgs locEvent)
        {
            prvNewSnapshot();
        }

        public void pubNewSettingsEvent()
        {
            prvNewSnapshot();
        }

        #endregion

        #region IReflectionEvent Members

        public void pubLevelEvent(LevelEventArgs locEvent)
        {
            prvOnUiThread(delegate(CControl parControl)
            {
                parControl.SetLineLevel(locEvent.pubChannelNumber, locEvent.pubLineNumber, (int)Math.Round(locEvent.pubDBmLevel));
                parControl.SetLineActive(locEvent.pubChannelNumber, locEvent.pubLineNumber, locEvent.pubEnableRecord != 0);
            });
        }

        public void pubLevelArrayEvent(int parChannelNumber, object parLevelArray)
        {
            // The meters take their levels from pubLevelEvent.
        }

        public void pubTrigerLevelEvent(TrigerLevelEventArgs locEvent)
        {
            prvOnUiThread(delegate(CControl parControl)
            {
                parControl.SetLineTriggerLevel(locEvent.pubChannelNumber, locEvent.pubLineNumber, locEvent.pubTrigerLevel);
                // Trigger levels of -1000 or below mean the trigger is off, as in the snapshot.
                parControl.SetLineTriggerLevelEnabled(locEvent.pubChannelNumber, locEvent.pubLineNumber, locEvent.pubTrigerLevel > -1000);
            });
        }

        public void pubVoxModeEvent(VoxModeEventArgs locEvent)
        {
            String locMode = Utils.CollapseLineRecordingMode(locEvent.pubVoxMode);
            prvOnUiThread(delegate(CControl parControl)
            {
                parControl.SetLineRecordingMode(locEvent.pubChannelNumber, locEvent.pubLineNumber, locMode);
                parControl.SetLineVisibility(locEvent.pubChannelNumber, locEvent.pubLineNumber, locMode != "N/A");
            });
        }

        public void pubChannelInfoEvent(ChannelInfoEventArgs locEvent)
        {
            // CControl shows no channel info.
        }

        public void pubAllocatedSpaceEvent(AllocatedSpaceEventArgs locEvent)
        {
            // CControl shows no allocated space.
        }

        /// <summary>
        /// The local path is asked for by the line's number across all channels, so the whole
        /// snapshot is read again.
        /// </summary>
        public void pubLocalPathEvent(LocalPathEventArgs locEvent)
        {
            prvNewSnapshot();
        }

        public void pubLineNameEvent(LineNameEventArgs locEvent)
        {
            prvOnUiThread(delegate(CControl parControl)
            {
                parControl.SetLineName(locEvent.pubChannelNumber, locEvent.pubLineNumber, locEvent.pubLineName);
            });
        }

        #endregion

        #region Private

        /// <summary>
        /// The configuration section of a line: Line01 for the first line counted across all
        /// channels.
        /// </summary>
        private static String prvLineSection(int parGlobalLine)
        {
            return "Line" + (parGlobalLine + 1).ToString("00");
        }

        /// <summary>
        /// Reads the snapshot on the calling (remoting) thread and applies it on the UI thread.
        /// </summary>
        private void prvNewSnapshot()
        {
            LoggerConfigKeeper.ConfigSnapshot locConfig = prvKeeper.ExtractConfig();
            prvOnUiThread(delegate(CControl parControl) { prvApplyConfig(locConfig); });
        }

        private delegate void ControlAction(CControl parControl);

        /// <summary>
        /// Queues the action for the control's thread. Nothing is shown before the control has a
        /// window or after it is released, so the action is dropped then.
        /// </summary>
        private void prvOnUiThread(ControlAction parAction)
        {
            CControl locControl = prvControl;
            if (locControl != null && locControl.IsHandleCreated)
                locControl.BeginInvoke((MethodInvoker)delegate
                {
                    if (!locControl.IsDisposed)
                        parAction(locControl);
                });
        }

        /// <summary>
        /// Rebuilds the meters when the layout or the scale changed, otherwise only sets the
        /// lines' values. Runs on the UI thread; a null snapshot keeps the current view.
        /// </summary>
        private void prvApplyConfig(LoggerConfigKeeper.ConfigSnapshot parConfig)
        {
            if (parConfig == null || prvControl == null)
                return;
            if (parConfig.IsSignificantlyChangedSince(ref prvConfig))
            {
                int[] locLinesCount = new int[parConfig.lines.Length];
                for (int ch = 0; ch < parConfig.lines.Length; ch++)
                    locLinesCount[ch] = parConfig.lines[ch].Length;
                prvControl.SetChannels(locLinesCount);
                prvControl.SetMinLevel(parConfig.minLevel);
                prvControl.SetLevelRange(parConfig.levelRange);
                prvControl.SetGreenLevel(parConfig.greenLevel);
                prvControl.SetYellowLevel(parConfig.yellowLevel);
                prvControl.SetLevelPrecision(parConfig.levelPrecision);
            }
            for (int ch = 0; ch < parConfig.lines.Length; ch++)
                for (int line = 0; line < parConfig.lines[ch].Length; line++)
                {
                    LoggerConfigKeeper.ConfigSnapshot.LineData locLine = parConfig.lines[ch][line];
                    prvControl.SetLineName(ch, line, locLine.name);
                    if (locLine.allRecordingModes != null)
                        prvControl.SetLineRecordingModes(ch, line, locLine.allRecordingModes);
                    prvControl.SetLineRecordingMode(ch, line, Utils.CollapseLineRecordingMode(locLine.recordingMode));
                    prvControl.SetLineTriggerLevel(ch, line, locLine.triggerLevel);
                    prvControl.SetLineTriggerLevelEnabled(ch, line, locLine.isTriggerLevelEnabled);
                    prvControl.SetLineLocalPath(ch, line, locLine.localPath);
                    prvControl.SetLineActive(ch, line, locLine.isRecording);
                    prvControl.SetLineLevel(ch, line, (int)Math.Round(locLine.level));
                    prvControl.SetLineVisibility(ch, line, locLine.isVisible);
                }
            prvConfig = parConfig;
        }

        #endregion
    }
}
