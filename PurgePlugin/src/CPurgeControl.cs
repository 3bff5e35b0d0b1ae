/*
 * Shows recording storage state as a Windows Forms control with two switchable views: one vertical
 * meter per line showing used space with a draggable limit, and a drive view with a circle chart,
 * a legend of four colored swatches, a warning label, an Adjust button and a checkbox. Counts and
 * disk figures come from an IPurgeControl, while line modes, names and limits are read from and
 * written back to an ILoggerConfig. Purge events update the meters and chart, and a change in
 * drive count removes and rebuilds the drive widgets on the UI thread. Lines and drives are linked
 * only by equal storage-path setting names, which is how a limit change on a line reaches a
 * drive's cached allocation. Widgets are built only once counts are known and the config step
 * fills the built meters, so the calls run as pubSetPurgeControlInterface, then
 * pubInitializeControl, then pubSetLoggerConfigInterface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using PurgePlugin;
using VuMeterLibrary;
using PurgePluginTypes;
using ConfigPluginTypes;

namespace PurgePlugin
{
    /// <summary>
    /// Acts as its own purge event sink: pubGetIPurgeEventInterface returns this instance, so purge
    /// callbacks arrive here, and the drive handlers check InvokeRequired and marshal onto the UI
    /// thread before touching widgets.
    /// </summary>
    public class CPurgeControl : UserControl, IPurgeEvent, IPurgePluginControl, IConfigPluginControl
    {
        /// <summary>
        /// Outcome of prvCorrectAllocMessage, consumed by prvDisplayAllocMessage: IsntInit and Ok
        /// both hide the warning, while the other values choose a red warning text and mark the
        /// label to be restored whenever the drive view is shown.
        /// </summary>
        private enum AllocMessageType
        {
            AllocMessageIsntInit,
            AllocMessageOk,
            AllocMessageTooLow,
            AllocMessageTooHigh,
            AllocMessageWrongMinDiskSpace
        }
        /// <summary>
        /// Which widget set is visible. undefinedView (-1) shows neither; it is the starting state
        /// and is also used briefly by prvReinitializeDrives so that switching back to the drive
        /// view is not treated as a no-op.
        /// </summary>
        private enum ViewModes
        {
            undefinedView = -1,
            vuMetersView = 0,
            loggerStatusView = 1
        }
        /// <summary>
        /// Source of line and drive counts and of per-drive disk figures; null until
        /// pubSetPurgeControlInterface, and every validity check returns false while it is null.
        /// </summary>
        private IPurgeControl prvPurgeControl;
        /// <summary>
        /// Configuration store for line settings; while null, trigger drags, the Adjust button and
        /// the checkbox write nothing, and meters are built without editable trigger levels.
        /// </summary>
        private ILoggerConfig prvILoggerConfig;
        /// <summary>
        /// One meter per line. Meter index i corresponds to the configuration section Line plus i+1
        /// in two digits, so index 0 is Line01 and index 11 is Line12.
        /// </summary>
        private VuMeter[] prvLevel;
        /// <summary>
        /// One circle chart per drive; the legend labels, swatch panels and checkbox beside it
        /// exist once and are shared by all drives.
        /// </summary>
        private CircleChart[] prvDriveLevel;
        private Button[] prvAdjustButton;
        private Label[] prvWarningLabel;
        /// <summary>
        /// Remembers per drive whether its warning should be shown, because hiding the drive view
        /// clears Visible and prvShowDrivesLevels needs this flag to restore only the active
        /// warnings.
        /// </summary>
        private Boolean[] prvWarningLabelEnabled;
        private CheckBox prvLockCheckBox;
        private Label prvDiskSizeLabel;
        /// <summary>
        /// Base texts are kept apart from the labels because each update rebuilds a label as base
        /// text plus the current amount, for example Disk size: 10000 Mb.
        /// </summary>
        private String prvDiskSizeString;
        private Label prvAllocLabel;
        private String prvAllocString;
        private Panel prvAllocPanel;
        private Label prvActRecUsgLabel;
        private String prvActRecUsgString;
        private Panel prvActRecUsgPanel;
        private Label prvOtherFilesUsgLabel;
        private String prvOtherFilesUsgString;
        private Panel prvOtherFilesUsgPanel;
        private Label prvFreeSpaceLabel;
        private String prvFreeSpaceString;
        private Panel prvFreeSpacePanel;

        /// <summary>
        /// Both counts start at -1, meaning not yet read; prvIsICommonParametersValid rejects -1
        /// and 0, and the validity checks re-read them from prvPurgeControl while they are
        /// rejected.
        /// </summary>
        private int prvWholeLinesNumber = -1;
        private int prvDrivesNumber = -1;
        /// <summary>
        /// Colors for the meter bars and the legend swatches; each meter uses prvActRecUsgColor for
        /// all three bar brushes and its trigger pointer.
        /// </summary>
        private Color prvActRecUsgColor = Color.FromArgb(0x00, 0x82, 0x00);
        private Color prvOtherFilesUsgColor = Color.FromArgb(0xA0, 0xA0, 0xA0);
        private Color prvFreeSpaceColor = Color.FromArgb(0x6E, 0x6E, 0x6E);

        /// <summary>
        /// Only prvMenuItemSettings is handed to the host; its two children act as a pair of radio
        /// choices whose check marks prvSwitchViewMode keeps in line with prvCheckedMenuItem.
        /// </summary>
        private MenuItem prvMenuItemSettings;
        private MenuItem prvMenuItemLinesInfo;
        private MenuItem prvMenuItemLoggerStatus;
        private ViewModes prvCheckedMenuItem = ViewModes.undefinedView;

        private String[] prvPurgeStoragePath;
        /// <summary>
        /// Per drive setting name, compared as a string with each line's entry in
        /// prvLineStoragePathSettingName to decide which lines store on which drive.
        /// </summary>
        private String[] prvPurgeStoragePathSettingName;
        private String[] prvLineStoragePathSettingName;
        /// <summary>
        /// Cached MaxMegaBytes limit per line, filled from prvPurgeControl in
        /// prvInitializeConfigParameters and updated by trigger drags and by
        /// prvSetPurgeDriveAllocSpace.
        /// </summary>
        private int[] prvLineAllocSpace;
        /// <summary>
        /// Per drive figures in Mb as reported by prvPurgeControl; -1 marks an unknown figure, and
        /// prvValidateAllocSpace refuses to analyze a drive while its used, free, allocated or
        /// minimum free value is -1.
        /// </summary>
        private int[] prvPurgeDriveSize;
        private int[] prvPurgeDriveUsedSpace;
        private int[] prvPurgeDriveFreeSpace;
        /// <summary>
        /// Drive allocation tracked as its lines' limits: trigger drags add the difference, and
        /// prvSetPurgeDriveAllocSpace recomputes it as a sum.
        /// </summary>
        private int[] prvPurgeDriveAllocSpace;
        private int[] prvMinPurgeDriveFreeSpace;
        /// <summary>
        /// Mirrors the system setting UseRelativeMinFreeSpace; read in
        /// prvInitializeConfigParameters and flipped by the checkbox handler.
        /// </summary>
        private Boolean prvUseRelativeMinFreeSpace;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Docked to fill the control; every widget created in code is a child of panel1, and its
        /// SizeChanged event drives both layouts.
        /// </summary>
        private Panel panel1;

        /// <summary>
        /// Subscribes to resizes after InitializeComponent creates panel1. At this point
        /// prvPurgeControl is null, so an early resize reaches the layout methods and returns from
        /// their validity checks without touching widgets.
        /// </summary>
        public CPurgeControl()
        {
            InitializeComponent();
            panel1.SizeChanged += new EventHandler(this.panel1_SizeChanged);
        }

        /// <summary>
        /// Layout is suspended while widgets are created so panel1 lays out once at ResumeLayout.
        /// Meters and drive widgets are built only when both counts are accepted, and the drive
        /// controls start disabled until prvInitializeConfigParameters enables them. Menu items are
        /// always built, and switching from undefinedView to the drive view shows the drive
        /// widgets.
        /// </summary>
        public void pubInitializeControl()
        {
            panel1.SuspendLayout();
            if (prvIsICommonParametersValid())
            {
                prvInitializeLinesLevels();
                prvInitializeDrivesLevels();
                prvDisableControls();
            }
            prvInitializeMenuItems();
            prvSwitchViewMode(ViewModes.loggerStatusView);
            panel1.ResumeLayout();
        }

        /// <summary>
        /// Returns a new one-element array holding the Settings item built by pubInitializeControl;
        /// the two view choices are reached through its submenu.
        /// </summary>
        public MenuItem[] pubGetMenuItems()
        {
            MenuItem[] locMenuItems = new MenuItem[1];
            locMenuItems[0] = prvMenuItemSettings;
            return locMenuItems;
        }

        /// <summary>
        /// Reads both counts from prvPurgeControl; called whenever a validity check finds the
        /// cached counts rejected, so a purge side that reports zero at first is asked again later.
        /// </summary>
        private void prvGetCommonParameters()
        {
            prvWholeLinesNumber = prvPurgeControl.pubGetPurgeLinesNumber();
            prvDrivesNumber = prvPurgeControl.pubGetPurgeDrivesNumber();
        }

        /// <summary>
        /// More than a check: when prvDriveLevel does not match prvDrivesNumber it rebuilds the
        /// drive widgets, lays them out and, if the drive view is checked, shows them. The nested
        /// calls to prvComputeDrivesLevelsSizes and prvShowDrivesLevels call back into this method,
        /// which then returns at the length test below, so the recursion stops after one level.
        /// Returns false while the counts are still rejected.
        /// </summary>
        private Boolean prvIsDrivesLevelsValid()
        {
            if (prvPurgeControl == null)
            {
                Trace.WriteLine("prvIsDrivesLevelsValid::prvPurgeControl == null");
                return false;
            }
            if (!prvIsICommonParametersValid())
                prvGetCommonParameters();

            // A built array of the current size is the normal case; this length test is also what
            // ends the recursion started by a rebuild.
            if ((prvDriveLevel != null) && (prvDriveLevel.Length == prvDrivesNumber))
            {
                return prvIsICommonParametersValid();
            }

            if (prvIsICommonParametersValid())
            {
                Trace.WriteLine("prvIsDrivesLevelsValid::InvokeRequired=" + panel1.InvokeRequired.ToString());
                prvInitializeDrivesLevels();
                prvComputeDrivesLevelsSizes(panel1.Width, panel1.Height);
                // Showing is tied to the menu check, so a rebuild while the lines view is active
                // leaves the drive widgets hidden.
                if (prvMenuItemLoggerStatus.Checked)
                {
                    Trace.WriteLine("prvIsDrivesLevelsValid::prvShowDrivesLevels();");
                    prvShowDrivesLevels();
                }
                return true;
            } else
            {
                return false;
            }
        }
        /// <summary>
        /// Mirrors prvIsDrivesLevelsValid for the meters: missing or wrongly sized meters are
        /// rebuilt, stacked to panel1's size and shown only if the lines view is checked.
        /// </summary>
        private Boolean prvIsLinesLevelsValid()
        {
            if (prvPurgeControl == null)
            {
                Trace.WriteLine("prvIsLinesLevelsValid::prvPurgeControl == null");
                return false;
            }
            if (!prvIsICommonParametersValid())
                prvGetCommonParameters();

            if ((prvLevel != null) && (prvLevel.Length == prvWholeLinesNumber))
            {
                return prvIsICommonParametersValid();
            }

            if (prvIsICommonParametersValid())
            {
                Trace.WriteLine("prvIsLinesLevelsValid::InvokeRequired=" + panel1.InvokeRequired.ToString());
                prvInitializeLinesLevels();
                prvComputeLinesLevelsSizes(panel1.Width, panel1.Height);
                if (prvMenuItemLinesInfo.Checked)
                {
                    Trace.WriteLine("prvIsLinesLevelsValid::prvShowVuMeters()");
                    prvShowLinesLevels();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when neither count is 0 nor the unread marker -1; with 3 lines and 1 drive it is
        /// true, with 3 lines and 0 drives it is false.
        /// </summary>
        private Boolean prvIsICommonParametersValid()
        {
            return ((prvWholeLinesNumber != 0) &&
                    (prvWholeLinesNumber != -1) &&
                    (prvDrivesNumber != 0) &&
                    (prvDrivesNumber != -1));
        }

        /// <summary>
        /// Items are recreated on each call and the two view items are wired to their handlers. The
        /// drive item starts checked, matching the drive view that pubInitializeControl selects
        /// next.
        /// </summary>
        private void prvInitializeMenuItems()
        {
            prvMenuItemSettings = new MenuItem();
            prvMenuItemLinesInfo = new MenuItem();
            prvMenuItemLoggerStatus = new MenuItem();

            prvMenuItemSettings.Index = -1;
            prvMenuItemSettings.Text = "&Settings";
            prvMenuItemSettings.MenuItems.AddRange(new MenuItem[] { prvMenuItemLinesInfo, prvMenuItemLoggerStatus });

            prvMenuItemLinesInfo.Index = 0;
            prvMenuItemLinesInfo.Text = "Lines Info";
            prvMenuItemLinesInfo.Click += new System.EventHandler(this.OnLinesInfo);
            prvMenuItemLinesInfo.Checked = false;

            prvMenuItemLoggerStatus.Index = 1;
            prvMenuItemLoggerStatus.Text = "Drives Info";
            prvMenuItemLoggerStatus.Click += new System.EventHandler(this.OnLoggerStatus);
            prvMenuItemLoggerStatus.Checked = true;
        }

        /// <summary>
        /// Stacks the meters top to bottom with a 2 pixel margin, each as wide as the panel minus
        /// both margins. For a 300 by 200 panel and 4 lines the size is 296 by (198 / 4 - 2) = 47
        /// in integer arithmetic, and the meters sit at y = 2, 51, 100 and 149.
        /// </summary>
        private void prvComputeLinesLevelsSizes(int x, int y)
        {
            if (!prvIsLinesLevelsValid())
                return;

            int vir_x = 2;
            int vir_y = 2;

            Point vu_location = new Point(vir_x, vir_y);
            Size vu_size = new Size(x - vir_x * 2, ((y - vir_y) / prvWholeLinesNumber - vir_y) );

            for (int locChannelsCounter = 0; locChannelsCounter < prvWholeLinesNumber; locChannelsCounter++)
            {
                prvLevel[locChannelsCounter].Size = vu_size;
                prvLevel[locChannelsCounter].Location = vu_location;
                vu_location.Y += vu_size.Height + vir_y;
            }
        }

        /// <summary>
        /// Places the drive widgets at fixed pixel offsets; the panel size arguments are not used
        /// here. The size label goes at (75, 20), the 200 by 200 chart at (20, 50), and the four
        /// legend rows start at y = 260, 20 pixels apart, each label right of its 40 pixel swatch
        /// at x = 60. The checkbox lands at y = 360, the Adjust button at (20, 390) and the warning
        /// label at (90, 390). Only drive 0's chart, button and label are placed.
        /// </summary>
        private void prvComputeDrivesLevelsSizes(int x, int y)
        {
            if (!prvIsDrivesLevelsValid())
                return;

            int vir_x = 20;
            int vir_y = 20;

            Point vu_location = new Point(vir_x + 55, vir_y);
            Size vu_size = new Size(200, 200);

            prvDiskSizeLabel.Top = vu_location.Y;
            prvDiskSizeLabel.Left = vu_location.X;
            vu_location.Y += 30;
            vu_location.X = vir_x;
            prvDriveLevel[0].Size = vu_size;
            prvDriveLevel[0].Location = vu_location;

            vir_y += 200 + 40;

            // The label column starts one swatch width to the right of the swatch column, so it
            // follows the swatch width set in prvInitializeDrivesLevels.
            Point al_location = new Point(vir_x + prvActRecUsgPanel.Width, vir_y);
            Point vu_location1 = new Point(vir_x, vir_y);

            prvAllocLabel.Top = al_location.Y;
            prvAllocLabel.Left = al_location.X;
            prvAllocPanel.Top = vu_location1.Y;
            prvAllocPanel.Left = vu_location1.X;
            al_location.Y += 20;
            vu_location1.Y += 20;

            prvActRecUsgLabel.Top = al_location.Y;
            prvActRecUsgLabel.Left = al_location.X;
            prvActRecUsgPanel.Top = vu_location1.Y;
            prvActRecUsgPanel.Left = vu_location1.X;
            al_location.Y += 20;
            vu_location1.Y += 20;

            prvOtherFilesUsgLabel.Top = al_location.Y;
            prvOtherFilesUsgLabel.Left = al_location.X;
            prvOtherFilesUsgPanel.Top = vu_location1.Y;
            prvOtherFilesUsgPanel.Left = vu_location1.X;
            al_location.Y += 20;
            vu_location1.Y += 20;

            prvFreeSpaceLabel.Top = al_location.Y;
            prvFreeSpaceLabel.Left = al_location.X;
            prvFreeSpacePanel.Top = vu_location1.Y;
            prvFreeSpacePanel.Left = vu_location1.X;
            vu_location1.Y += 40;

            prvLockCheckBox.Top = vu_location1.Y;
            prvLockCheckBox.Left = vu_location1.X;
            vu_location1.Y += (20 + 10);

            vu_size = new Size(60, 20);
            prvAdjustButton[0].Size = vu_size;
            prvAdjustButton[0].Top = vu_location1.Y;
            prvAdjustButton[0].Left = vu_location1.X;
            vu_location1.X += (60 + 10);

            prvWarningLabel[0].Top = vu_location1.Y;
            prvWarningLabel[0].Left = vu_location1.X;
        }

        /// <summary>
        /// Creates one hidden meter per line with placeholder settings: mode disable collapsed to
        /// OFF, trigger at 700, minimum 0 and range 1000, values shown with no decimals and an Mb
        /// suffix. The bar starts at the used space reported by prvPurgeControl, clamped at 0.
        /// Trigger drags and mode choices are routed to prvDrawTriggerEvent and prvLineModeEvent.
        /// Real limits, modes, names and range are applied later by prvInitializeConfigParameters,
        /// which reads the per-line arrays allocated here.
        /// </summary>
        private void prvInitializeLinesLevels()
        {
            prvLevel = new VuMeter[prvWholeLinesNumber];
            prvLineStoragePathSettingName = new String[prvWholeLinesNumber];
            prvLineAllocSpace = new int[prvWholeLinesNumber];

            const float locVuLevelMin = 0;
            const float locVuLevelRange = 1000;
            const float locGreenVuLevel = (float)1;
            const float locYellowVuLevel = (float)1;
            const String LevelPrecision = "f0";

            for (int locChannelsCounter = 0; locChannelsCounter < prvWholeLinesNumber; locChannelsCounter++)
            {
                String locLineName = "Line" + (locChannelsCounter + 1).ToString();
                String mode = "disable";
                int loc_level = 0;
                int locTriggerLevel = 700;
                float locUsedSpace = 0;
                // If either purge call throws, the line keeps zero used space and a null storage
                // setting name, and the failure is only traced.
                try
                {
                    locUsedSpace = prvPurgeControl.pubGetLineUsedSpace(0, locChannelsCounter);
                    prvLineStoragePathSettingName[locChannelsCounter] = prvPurgeControl.pubGetLineStoragePathSettingName(0, locChannelsCounter);
                } catch
                {
                    Trace.WriteLine("some exception in the prvInitializeLinesLevels");
                }

                if (locUsedSpace <= 0)
                    locUsedSpace = 0;

                prvLevel[locChannelsCounter] = new VuMeter();
                prvLevel[locChannelsCounter].pubSetFirstBrushGrayCollor(prvActRecUsgColor);
                prvLevel[locChannelsCounter].pubSetSecondBrushGrayCollor(prvActRecUsgColor);
                prvLevel[locChannelsCounter].pubSetThirdBrushGrayCollor(prvActRecUsgColor);
                prvLevel[locChannelsCounter].pubSetTriggerPointyCollor(prvActRecUsgColor);
                prvLevel[locChannelsCounter].pubSetLevelHangOnColor(Color.Black);
                prvLevel[locChannelsCounter].pubSetLevelHangOffColor(Color.Black);
                prvLevel[locChannelsCounter].pubSetCommonColor(Color.Black);
                prvLevel[locChannelsCounter].pubSetVuLevelPrecision(LevelPrecision);
                prvLevel[locChannelsCounter].pubSetLevelPostfix(" Mb");
                prvLevel[locChannelsCounter].pubSetBarType(true);
                prvLevel[locChannelsCounter].pubSetLineNumber(locChannelsCounter);
                prvLevel[locChannelsCounter].pubSetLineName(locLineName);
                prvLevel[locChannelsCounter].pubSetLineMode(prvCollapseLineMode(mode));
                prvLevel[locChannelsCounter].pubEnableTriggerLevel(true);
                // Trigger editing is enabled here only when a config store is already present,
                // since edits are written to it; otherwise prvInitializeConfigParameters enables
                // it later.
                if (prvILoggerConfig != null)
                {
                    prvLevel[locChannelsCounter].pubEnableChangeTriggerLevel(true);
                    prvLevel[locChannelsCounter].pubEnableTriggerLevelText(true);
                }

                prvLevel[locChannelsCounter].pubSetTriggerLevel((float)locTriggerLevel);
                prvLevel[locChannelsCounter].pubSetVuLevelMin(locVuLevelMin);
                prvLevel[locChannelsCounter].pubSetVuLevelRange(locVuLevelRange);
                prvLevel[locChannelsCounter].pubSetGreenVuLevel(locGreenVuLevel);
                prvLevel[locChannelsCounter].pubSetYellowVuLevel(locYellowVuLevel);
                prvLevel[locChannelsCounter].pubSetdBmLevel(locUsedSpace);
                prvLevel[locChannelsCounter].pubSetLevel(loc_level);
                prvLevel[locChannelsCounter].Visible = false;
                // Both handlers receive the line number set above, which prvSetParameterValue
                // turns into the LineNN section.
                prvLevel[locChannelsCounter].pubTriggerLevelHandler += new TriggerLevelHandlerI(prvDrawTriggerEvent);
                prvLevel[locChannelsCounter].pubLineModeHandler += new LineModeHandlerI(prvLineModeEvent);
                panel1.Controls.Add(prvLevel[locChannelsCounter]);
            }
        }

        private void prvDrawTriggerEvent(int parLineNumber, float parLevel)
        {
            // The dragged trigger level is truncated to whole Mb and stored as the line's
            // MaxMegaBytes; once written, it is also the cached limit that Adjust scales.
            if (prvSetParameterValue(parLineNumber, "MaxMegaBytes", ((int)parLevel).ToString()))
            {
                // Every drive sharing the line's storage setting name gets the change added to its
                // cached allocation: moving a line from 300 to 450 Mb adds 150 to that drive's
                // total. Nothing changes if the config write returned false.
                for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
                    if (prvPurgeStoragePathSettingName[locDrivesCounter] == prvLineStoragePathSettingName[parLineNumber])
                        prvPurgeDriveAllocSpace[locDrivesCounter] += (int)parLevel - prvLineAllocSpace[parLineNumber];
                prvLineAllocSpace[parLineNumber] = (int)parLevel;
            }
        }

        /// <summary>
        /// The meter reports a short code, which is expanded to the configuration word before
        /// writing, for example LPS becomes loopstart. Codes with no expansion give null and
        /// nothing is written.
        /// </summary>
        private void prvLineModeEvent(int parLineNumber, String parLineMode)
        {
            String locParameterValue;
            if ((locParameterValue = prvExpandLineMode(parLineMode)) != null)
            {
                prvSetParameterValue(parLineNumber, "Mode", locParameterValue);
            }
        }

        /// <summary>
        /// Writes one setting into the line's section; line index 9 maps to section Line10. Returns
        /// false without writing when there is no config store or the index is outside 0 to lines -
        /// 1, otherwise the store's own result.
        /// </summary>
        private Boolean prvSetParameterValue(int parLineNumber, String parParameterName, String parParameterValue)
        {
            if ((prvILoggerConfig != null) && (parLineNumber >= 0) && (parLineNumber < prvWholeLinesNumber))
            {
                String locParameterSectionValue = "Line" + (parLineNumber + 1).ToString("D2");
                return prvILoggerConfig.SetParameterValue(locParameterSectionValue, parParameterName, parParameterValue);
            } else
            {
                return false;
            }
        }

        /// <summary>
        /// Ratio of allocated space to usable space, computed as used plus free minus the minimum
        /// free. With used 2000, free 8000 and minimum 1000 the usable space is 9000, so an
        /// allocation of 4500 gives 0.5 and 10800 gives 1.2. A minimum larger than used plus free
        /// makes the ratio negative.
        /// </summary>
        private float prvAnalyzeAllocSpace(int parDriveNumber)
        {
            int locUsableSpace = prvPurgeDriveUsedSpace[parDriveNumber] + prvPurgeDriveFreeSpace[parDriveNumber] -
                    prvMinPurgeDriveFreeSpace[parDriveNumber];
            return ((float)prvPurgeDriveAllocSpace[parDriveNumber]) / ((float)locUsableSpace);
        }

        /// <summary>
        /// A drive is analyzable only when none of these four figures is the -1 unknown marker; the
        /// drive size is not part of the test.
        /// </summary>
        private Boolean prvValidateAllocSpace(int parDriveNumber)
        {
            if (prvMinPurgeDriveFreeSpace[parDriveNumber] == -1)
                return false;
            if (prvPurgeDriveUsedSpace[parDriveNumber] == -1)
                return false;
            if (prvPurgeDriveFreeSpace[parDriveNumber] == -1)
                return false;
            if (prvPurgeDriveAllocSpace[parDriveNumber] == -1)
                return false;
            return true;
        }

        /// <summary>
        /// Picks the warning from the ratio: unknown figures give IsntInit, a negative ratio gives
        /// WrongMinDiskSpace, above 1 gives TooHigh, and 0 to 1 inclusive stays Ok, so a ratio of
        /// 1.2 shows the too high text. The label is changed through Invoke when the call comes
        /// from another thread, with the drive number and message boxed into the argument array.
        /// </summary>
        private void prvCorrectAllocMessage(int parDriveNumber)
        {
            AllocMessageType locAllocMessageType = AllocMessageType.AllocMessageOk;
            if (prvValidateAllocSpace(parDriveNumber))
            {
                float locAllocIndex = prvAnalyzeAllocSpace(parDriveNumber);
                if (locAllocIndex < 0)
                {
                    locAllocMessageType = AllocMessageType.AllocMessageWrongMinDiskSpace;
                }
                else if (locAllocIndex > 1)
                {
                    locAllocMessageType = AllocMessageType.AllocMessageTooHigh;
                }
            } else
            {
                locAllocMessageType = AllocMessageType.AllocMessageIsntInit;
            }
            if (prvWarningLabel[parDriveNumber].InvokeRequired)
            {
                prvDisplayAllocMessageDelegate locprvDisplayAllocMessageDelegate = new prvDisplayAllocMessageDelegate(prvDisplayAllocMessage);
                object[] locParams = { parDriveNumber, locAllocMessageType };
                Invoke(locprvDisplayAllocMessageDelegate, locParams);
            }
            else
            {
                prvDisplayAllocMessage(parDriveNumber, locAllocMessageType);
            }
        }

        /// <summary>
        /// Used by pubPurgeDrivesNumberEvent to run prvReinitializeDrives on the UI thread.
        /// </summary>
        private delegate void prvReinitializeDrivesDelegate(int parDrivesNumber);
        /// <summary>
        /// Rebuilds the drive widgets for a new drive count. Old widgets are removed before
        /// prvDrivesNumber changes because removal loops over the old count. In the drive view the
        /// mode first goes to undefinedView, which hides the old widgets, and switching back
        /// afterwards shows the rebuilt, laid out set; otherwise the new set is built hidden.
        /// Config parameters are then reapplied, which enables the new controls and sets the new
        /// checkbox from the config.
        /// </summary>
        private void prvReinitializeDrives(int parDrivesNumber)
        {
            panel1.SuspendLayout();
            if (prvCheckedMenuItem == ViewModes.loggerStatusView)
            {
                prvSwitchViewMode(ViewModes.undefinedView);
                prvRemoveDrivesLevels();
                prvDrivesNumber = parDrivesNumber;
                if (prvIsICommonParametersValid())
                {
                    prvInitializeDrivesLevels();
                    prvComputeDrivesLevelsSizes(panel1.Width, panel1.Height);
                }
                prvSwitchViewMode(ViewModes.loggerStatusView);
            } else
            {
                prvRemoveDrivesLevels();
                prvDrivesNumber = parDrivesNumber;
                if (prvIsICommonParametersValid())
                    prvInitializeDrivesLevels();
            }
            prvInitializeConfigParameters();
            panel1.ResumeLayout();
        }

        /// <summary>
        /// Used by prvCorrectAllocMessage to reach prvDisplayAllocMessage on the UI thread.
        /// </summary>
        private delegate void prvDisplayAllocMessageDelegate(int parDriveNumber, AllocMessageType parAllocMessageType);
        /// <summary>
        /// Applies a chosen message to one drive's warning label and records in
        /// prvWarningLabelEnabled whether it should be visible, so later hide and show cycles
        /// restore the same state. Must run on the thread that owns the label.
        /// </summary>
        private void prvDisplayAllocMessage(int parDriveNumber, AllocMessageType parAllocMessageType)
        {
            switch (parAllocMessageType)
            {
                case AllocMessageType.AllocMessageIsntInit:
                case AllocMessageType.AllocMessageOk:
                    prvWarningLabel[parDriveNumber].Visible = false;
                    prvWarningLabelEnabled[parDriveNumber] = false;
                    break;
                case AllocMessageType.AllocMessageWrongMinDiskSpace:
                    prvWarningLabel[parDriveNumber].Text = "Warning: there is not enough space on disk, please adjust MinDiskFreeSpace or free the disk...";
                    prvWarningLabel[parDriveNumber].ForeColor = Color.Red;
                    prvWarningLabel[parDriveNumber].Visible = true;
                    prvWarningLabelEnabled[parDriveNumber] = true;
                    break;
                case AllocMessageType.AllocMessageTooLow:
                    prvWarningLabel[parDriveNumber].Text = "Warning: allocated space is too low, please increase it or press adjust button to do it automatically...";
                    prvWarningLabel[parDriveNumber].ForeColor = Color.Red;
                    prvWarningLabel[parDriveNumber].Visible = true;
                    prvWarningLabelEnabled[parDriveNumber] = true;
                    break;
                case AllocMessageType.AllocMessageTooHigh:
                    prvWarningLabel[parDriveNumber].Text = "Warning: allocated space is too high, please reduce it or press adjust button to do it automatically...";
                    prvWarningLabel[parDriveNumber].ForeColor = Color.Red;
                    prvWarningLabel[parDriveNumber].Visible = true;
                    prvWarningLabelEnabled[parDriveNumber] = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Detaches the shared legend widgets and every drive's chart, button and warning from
        /// panel1, looping over the current prvDrivesNumber, so it must run while that count still
        /// matches the arrays.
        /// </summary>
        private void prvRemoveDrivesLevels()
        {
            panel1.Controls.Remove(prvDiskSizeLabel);
            panel1.Controls.Remove(prvAllocLabel);
            panel1.Controls.Remove(prvAllocPanel);
            panel1.Controls.Remove(prvActRecUsgLabel);
            panel1.Controls.Remove(prvActRecUsgPanel);
            panel1.Controls.Remove(prvOtherFilesUsgLabel);
            panel1.Controls.Remove(prvOtherFilesUsgPanel);
            panel1.Controls.Remove(prvFreeSpaceLabel);
            panel1.Controls.Remove(prvFreeSpacePanel);
            
            panel1.Controls.Remove(prvLockCheckBox);
            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++ )
            {
                panel1.Controls.Remove(prvDriveLevel[locDrivesCounter]);
                panel1.Controls.Remove(prvAdjustButton[locDrivesCounter]);
                panel1.Controls.Remove(prvWarningLabel[locDrivesCounter]);
            }
        }

        /// <summary>
        /// Creates the shared legend widgets and checkbox once, then for each drive reads its
        /// figures, builds a chart, an Adjust button and a warning label, and classifies the
        /// warning. All widgets start hidden. The shared legend labels are rewritten in every loop
        /// pass whose figures are known, so they end up describing the last such drive.
        /// </summary>
        private void prvInitializeDrivesLevels()
        {
            prvDriveLevel = new CircleChart[prvDrivesNumber];
            prvAdjustButton = new Button[prvDrivesNumber];
            prvWarningLabel = new Label[prvDrivesNumber];
            prvWarningLabelEnabled = new Boolean[prvDrivesNumber];

            // 
            // label_diskSize
            // 
            prvDiskSizeLabel = new System.Windows.Forms.Label();
            prvDiskSizeLabel.AutoSize = true;
            prvDiskSizeLabel.Location = new System.Drawing.Point(58, 39);
            prvDiskSizeLabel.Name = "prvDiskSizeLabel";
            prvDiskSizeLabel.Size = new System.Drawing.Size(35, 13);
            prvDiskSizeLabel.TabIndex = 0;
            prvDiskSizeString = "Disk size: ";
            prvDiskSizeLabel.Text = prvDiskSizeString;
            prvDiskSizeLabel.Visible = false;
            panel1.Controls.Add(prvDiskSizeLabel);

            // 
            // label_alloc
            // 
            prvAllocLabel = new Label();
            prvAllocLabel.AutoSize = true;
            prvAllocLabel.Location = new System.Drawing.Point(58, 39);
            prvAllocLabel.Name = "prvAllocLabel";
            prvAllocLabel.Size = new System.Drawing.Size(35, 13);
            prvAllocLabel.TabIndex = 0;
            prvAllocString = "Allocated space for recording";
            prvAllocLabel.Text = prvAllocString;
            prvAllocLabel.Visible = false;
            panel1.Controls.Add(prvAllocLabel);

            // 
            // panel_alloc
            // 
            prvAllocPanel = new System.Windows.Forms.Panel();
            prvAllocPanel.BackgroundImage = PurgePlugin.Resource1.allocated_;
            prvAllocPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            prvAllocPanel.Location = new System.Drawing.Point(55, 72);
            prvAllocPanel.Name = "prvAllocPanel";
            prvAllocPanel.Size = new System.Drawing.Size(40, 15);
            prvAllocPanel.TabIndex = 0;
            prvAllocPanel.BackColor = prvActRecUsgColor;
            prvAllocPanel.Visible = false;
            panel1.Controls.Add(prvAllocPanel);

            // 
            // label_actRecUsg
            // 
            prvActRecUsgLabel = new System.Windows.Forms.Label();
            prvActRecUsgLabel.AutoSize = true;
            prvActRecUsgLabel.Location = new System.Drawing.Point(58, 39);
            prvActRecUsgLabel.Name = "prvActRecUsgLabel";
            prvActRecUsgLabel.Size = new System.Drawing.Size(35, 13);
            prvActRecUsgLabel.TabIndex = 0;
            prvActRecUsgString = "Actual recording usage";
            prvActRecUsgLabel.Text = prvActRecUsgString;
            prvActRecUsgLabel.Visible = false;
            panel1.Controls.Add(prvActRecUsgLabel);

            // 
            // panel_actRecUsg
            // 
            prvActRecUsgPanel = new System.Windows.Forms.Panel();
            prvActRecUsgPanel.BackgroundImage = PurgePlugin.Resource1.records_;
            prvActRecUsgPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            prvActRecUsgPanel.Location = new System.Drawing.Point(55, 72);
            prvActRecUsgPanel.Name = "prvActRecUsgPanel";
            prvActRecUsgPanel.Size = new System.Drawing.Size(40, 15);
            prvActRecUsgPanel.TabIndex = 0;
            prvActRecUsgPanel.BackColor = prvActRecUsgColor;
            prvActRecUsgPanel.Visible = false;
            panel1.Controls.Add(prvActRecUsgPanel);

            // 
            // label_othFilesUsg
            // 
            prvOtherFilesUsgLabel = new System.Windows.Forms.Label();
            prvOtherFilesUsgLabel.AutoSize = true;
            prvOtherFilesUsgLabel.Location = new System.Drawing.Point(58, 39);
            prvOtherFilesUsgLabel.Name = "prvOtherFilesUsgLabel";
            prvOtherFilesUsgLabel.Size = new System.Drawing.Size(35, 13);
            prvOtherFilesUsgLabel.TabIndex = 0;
            prvOtherFilesUsgString = "Other files on the drive";
            prvOtherFilesUsgLabel.Text = prvOtherFilesUsgString;
            prvOtherFilesUsgLabel.Visible = false;
            panel1.Controls.Add(prvOtherFilesUsgLabel);

            // 
            // panel_othFilesUsg
            // 
            prvOtherFilesUsgPanel = new System.Windows.Forms.Panel();
            prvOtherFilesUsgPanel.BackgroundImage = PurgePlugin.Resource1.other_;
            prvOtherFilesUsgPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            prvOtherFilesUsgPanel.Location = new System.Drawing.Point(55, 72);
            prvOtherFilesUsgPanel.Name = "prvOtherFilesUsgPanel";
            prvOtherFilesUsgPanel.Size = new System.Drawing.Size(40, 15);
            prvOtherFilesUsgPanel.TabIndex = 0;
            prvOtherFilesUsgPanel.BackColor = prvOtherFilesUsgColor;
            prvOtherFilesUsgPanel.Visible = false;
            panel1.Controls.Add(prvOtherFilesUsgPanel);

            // 
            // label_freeSpace
            // 
            prvFreeSpaceLabel = new System.Windows.Forms.Label();
            prvFreeSpaceLabel.AutoSize = true;
            prvFreeSpaceLabel.Location = new System.Drawing.Point(58, 39);
            prvFreeSpaceLabel.Name = "prvFreeSpaceLabel";
            prvFreeSpaceLabel.Size = new System.Drawing.Size(35, 13);
            prvFreeSpaceLabel.TabIndex = 0;
            prvFreeSpaceString = "Free space on the drive";
            prvFreeSpaceLabel.Text = prvFreeSpaceString;
            prvFreeSpaceLabel.Visible = false;
            panel1.Controls.Add(prvFreeSpaceLabel);

            // 
            // panel_freeSpace
            // 
            prvFreeSpacePanel = new System.Windows.Forms.Panel();
            prvFreeSpacePanel.BackgroundImage = PurgePlugin.Resource1.free_;
            prvFreeSpacePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            prvFreeSpacePanel.Location = new System.Drawing.Point(55, 72);
            prvFreeSpacePanel.Name = "prvFreeSpacePanel";
            prvFreeSpacePanel.Size = new System.Drawing.Size(40, 15);
            prvFreeSpacePanel.TabIndex = 0;
            prvFreeSpacePanel.BackColor = prvFreeSpaceColor;
            prvFreeSpacePanel.Visible = false;
            panel1.Controls.Add(prvFreeSpacePanel);

            // 
            // checkBox
            // 
            prvLockCheckBox = new System.Windows.Forms.CheckBox();
            prvLockCheckBox.AutoSize = true;
            prvLockCheckBox.Location = new System.Drawing.Point(71, 43);
            prvLockCheckBox.Name = "prvLockCheckBox";
            prvLockCheckBox.Size = new System.Drawing.Size(80, 17);
            prvLockCheckBox.TabIndex = 0;
            prvLockCheckBox.Text = "Use Automatic Purge Settings";
            prvLockCheckBox.UseVisualStyleBackColor = true;
            prvLockCheckBox.Visible = false;
            // The checkbox handler flips UseRelativeMinFreeSpace in the config on each user click.
            prvLockCheckBox.Click += new System.EventHandler(this.prvLockCheckBoxHandler);
            panel1.Controls.Add(prvLockCheckBox);

            // Figure arrays start at 0 for every drive and are filled below; a drive whose reads
            // throw partway keeps 0 in the values not yet read.
            prvPurgeDriveSize = new int[prvDrivesNumber];
            prvPurgeDriveUsedSpace = new int[prvDrivesNumber];
            prvPurgeDriveFreeSpace = new int[prvDrivesNumber];
            prvPurgeDriveAllocSpace = new int[prvDrivesNumber];
            prvMinPurgeDriveFreeSpace = new int[prvDrivesNumber];
            prvPurgeStoragePath = new String[prvDrivesNumber];
            prvPurgeStoragePathSettingName = new String[prvDrivesNumber];
            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
            {
                // Chart defaults when the figures are unknown: a total of 100 that is all free,
                // with nothing recorded, allocated or used by other files.
                int ad = 0; //allocated space
                int tt = 100;  //total
                int uu = 100;  //free
                int od = 0;    //other files
                int ar = 0;    //actual recording usage
                prvPurgeStoragePath[locDrivesCounter] = "";
                prvPurgeStoragePathSettingName[locDrivesCounter] = "";
                prvWarningLabelEnabled[locDrivesCounter] = false;
                try
                {
                    prvPurgeDriveSize[locDrivesCounter] = prvPurgeControl.pubGetPurgeDriveSize(locDrivesCounter);
                    prvPurgeDriveUsedSpace[locDrivesCounter] = prvPurgeControl.pubGetPurgeDriveUsedSpace(locDrivesCounter);
                    prvPurgeDriveFreeSpace[locDrivesCounter] = prvPurgeControl.pubGetPurgeDriveFreeSpace(locDrivesCounter);
                    prvPurgeDriveAllocSpace[locDrivesCounter] = prvPurgeControl.pubGetAllocSpace(locDrivesCounter);
                    prvMinPurgeDriveFreeSpace[locDrivesCounter] = prvPurgeControl.pubGetMinDriveFreeSpace(locDrivesCounter);
                    prvPurgeStoragePath[locDrivesCounter] = prvPurgeControl.pubGetStoragePath(locDrivesCounter);
                    prvPurgeStoragePathSettingName[locDrivesCounter] = prvPurgeControl.pubGetStoragePathSettingName(locDrivesCounter);
                    // Figures replace the defaults only when free, used and minimum free are all
                    // known; the stored allocation is not part of this test.
                    if ((prvPurgeDriveFreeSpace[locDrivesCounter] != -1) &&
                        (prvPurgeDriveUsedSpace[locDrivesCounter] != -1) &&
                        (prvMinPurgeDriveFreeSpace[locDrivesCounter] != -1))
                    {
                        tt = prvPurgeDriveSize[locDrivesCounter];
                        uu = prvPurgeDriveFreeSpace[locDrivesCounter];
                        ar = prvPurgeDriveUsedSpace[locDrivesCounter];
                        // Other files are whatever the total holds beyond recording and free
                        // space: a 10000 Mb drive with 2000 used and 5000 free shows 3000 for
                        // other files.
                        od = tt - ar - prvPurgeDriveFreeSpace[locDrivesCounter];
                        ad = prvPurgeDriveAllocSpace[locDrivesCounter];
                        // The displayed allocation is raised to at least the usable space: with
                        // used 2000, free 5000 and minimum 1000 it becomes at least 6000, so a
                        // stored 4000 is shown as 6000. Only the local value changes;
                        // prvPurgeDriveAllocSpace keeps the stored figure.
                        if (ad < ar + prvPurgeDriveFreeSpace[locDrivesCounter] - prvMinPurgeDriveFreeSpace[locDrivesCounter])
                            ad = ar + prvPurgeDriveFreeSpace[locDrivesCounter] - prvMinPurgeDriveFreeSpace[locDrivesCounter];
                        prvDiskSizeLabel.Text = prvDiskSizeString + tt.ToString() + " Mb";
                        prvAllocLabel.Text = prvAllocString + " (" + ad.ToString() + "Mb)";
                        prvOtherFilesUsgLabel.Text = prvOtherFilesUsgString + " (" + od.ToString() + "Mb)";
                        prvFreeSpaceLabel.Text = prvFreeSpaceString + " (" + uu.ToString() + "Mb)";
                        prvActRecUsgLabel.Text = prvActRecUsgString + " (" + ar.ToString() + "Mb)";
                    }
                } catch
                {
                    // A failing read leaves the chart defaults and the label texts from any
                    // earlier drive; the failure is only traced.
                    Trace.WriteLine("some exception in the prvInitializeLinesLevels");
                }

                prvAdjustButton[locDrivesCounter] = new Button();
                prvAdjustButton[locDrivesCounter].Location = new System.Drawing.Point(44, 42);
                // The drive index is encoded in the button name, which prvAdjustButtonHandler
                // matches to find the drive a click belongs to.
                prvAdjustButton[locDrivesCounter].Name = "AdjustButton" + locDrivesCounter.ToString(); 
                prvAdjustButton[locDrivesCounter].Size = new System.Drawing.Size(75, 23);
                prvAdjustButton[locDrivesCounter].TabIndex = 0;
                prvAdjustButton[locDrivesCounter].Text = "Adjust";
                prvAdjustButton[locDrivesCounter].UseVisualStyleBackColor = true;
                prvAdjustButton[locDrivesCounter].Visible = false;
                prvAdjustButton[locDrivesCounter].Click += new System.EventHandler(this.prvAdjustButtonHandler);

                prvWarningLabel[locDrivesCounter] = new Label();
                prvWarningLabel[locDrivesCounter].AutoSize = true;
                prvWarningLabel[locDrivesCounter].Location = new System.Drawing.Point(58, 39);
                prvWarningLabel[locDrivesCounter].Name = "prvWarningLabel" + locDrivesCounter.ToString();
                prvWarningLabel[locDrivesCounter].Size = new System.Drawing.Size(35, 13);
                prvWarningLabel[locDrivesCounter].TabIndex = 0;
                // Placeholder text; prvCorrectAllocMessage below replaces it or hides the label.
                prvWarningLabel[locDrivesCounter].Text = "Warning: alocated space is too high, please reduce it or press adjust button to do it in automatic mode...";
                prvWarningLabel[locDrivesCounter].Visible = false;
                prvWarningLabel[locDrivesCounter].ForeColor = Color.Red;

                prvDriveLevel[locDrivesCounter] = new CircleChart();
                // Chart figures are passed in the order total, other files, free, recording,
                // allocated.
                prvDriveLevel[locDrivesCounter].pubDiskParams(tt, od, uu, ar, ad);

                prvDriveLevel[locDrivesCounter].Visible = false;
                panel1.Controls.Add(prvDriveLevel[locDrivesCounter]);
                panel1.Controls.Add(prvAdjustButton[locDrivesCounter]);
                panel1.Controls.Add(prvWarningLabel[locDrivesCounter]);
                // Classifying now sets prvWarningLabelEnabled before the drive view is first
                // shown.
                prvCorrectAllocMessage(locDrivesCounter);
            }
        }

        /// <summary>
        /// Turns a spelling of a mode into the short upper-case code used by the meters, comparing
        /// after lowering the input: Continuous and cnt both give CNT, disable gives OFF. Unknown
        /// words give an empty string, and a null argument throws because ToLower is called on it.
        /// </summary>
        private String prvCollapseLineMode(String parLineMode)
        {
            String locTempString;

            locTempString = parLineMode.ToLower();
            if ((locTempString == "continuous") ||
                (locTempString == "cnt"))
            {
                return "CNT";
            } else if (locTempString == "vox")
            {
                return "VOX";
            } else if ((locTempString == "off") ||
                       (locTempString == "disable"))
            {
                return "OFF";
            } else if ((locTempString == "loopstart") ||
                       (locTempString == "lps") ||
                       (locTempString == "LPS"))
            {
                return "LPS";
            } else if ((locTempString == "external") ||
                       (locTempString == "ext") ||
                       (locTempString == "EXT"))
            {
                return "EXT";
            } else if ((locTempString == "complex") ||
                       (locTempString == "cmp") ||
                       (locTempString == "CMP"))
            {
                return "CMP";
            } else
            {
                return "";
            }
        }

        /// <summary>
        /// Inverse of prvCollapseLineMode for the exact upper-case codes, giving the word written
        /// to the Mode setting; CNT gives continuous, OFF gives disable, and anything else gives
        /// null, which prvLineModeEvent treats as nothing to write.
        /// </summary>
        private String prvExpandLineMode(String parLineMode)
        {
            String locTempString;

            locTempString = parLineMode;
            if (locTempString == "CNT")
            {
                return "continuous";
            } else if (locTempString == "VOX")
            {
                return "vox";
            } else if (locTempString == "OFF")
            {
                return "disable";
            } else if (locTempString == "LPS" )
            {
                return "loopstart";
            } else if ( locTempString == "EXT" )
            {
                return "external";
            } else if ( locTempString == "CMP" )
            {
                return "complex";
            } else
            {
                return null;
            }
        }

        /// <summary>
        /// Hides the current view's widgets and clears its menu check, then records and shows the
        /// new view. Asking for the view already active does nothing, and undefinedView on either
        /// side skips its half, which prvReinitializeDrives uses to hide and later re-show the
        /// drive widgets.
        /// </summary>
        private void prvSwitchViewMode(ViewModes parViewMode)
        {
            if (prvCheckedMenuItem == parViewMode)
                return;
            switch (prvCheckedMenuItem)
            {
                case ViewModes.loggerStatusView:
                    prvMenuItemLoggerStatus.Checked = false;
                    prvHideDrivesLevels();
                    break;
                case ViewModes.vuMetersView:
                    prvMenuItemLinesInfo.Checked = false;
                    prvHideLinesLevels();
                    break;
                case ViewModes.undefinedView:
                    break;
            }
            prvCheckedMenuItem = parViewMode;
            switch (prvCheckedMenuItem)
            {
                case ViewModes.vuMetersView:
                    prvMenuItemLinesInfo.Checked = true;
                    prvShowLinesLevels();
                    break;
                case ViewModes.loggerStatusView:
                    prvMenuItemLoggerStatus.Checked = true;
                    prvShowDrivesLevels();
                    break;
                case ViewModes.undefinedView:
                    break;
            }
        }

        /// <summary>
        /// Shows every meter; the validity check first may build or rebuild them if the line count
        /// no longer matches.
        /// </summary>
        private void prvShowLinesLevels()
        {
            if (!prvIsLinesLevelsValid())
                return;
            for (int locChannelsCounter = 0; locChannelsCounter < prvWholeLinesNumber; locChannelsCounter++)
            {
                prvLevel[locChannelsCounter].Visible = true;
            }
        }

        /// <summary>
        /// Hides every meter after the same validity check, so it may also start a rebuild.
        /// </summary>
        private void prvHideLinesLevels()
        {
            if (!prvIsLinesLevelsValid())
                return;
            for (int locChannelsCounter = 0; locChannelsCounter < prvWholeLinesNumber; locChannelsCounter++)
            {
                prvLevel[locChannelsCounter].Visible = false;
            }
        }

        /// <summary>
        /// Shows the legend, checkbox, every chart and Adjust button, and only the warnings flagged
        /// in prvWarningLabelEnabled.
        /// </summary>
        private void prvShowDrivesLevels()
        {
            if (!prvIsDrivesLevelsValid())
                return;

            prvDiskSizeLabel.Visible = true;

            prvAllocLabel.Visible = true;

            prvAllocPanel.Visible = true;

            prvActRecUsgLabel.Visible = true;
            
            prvActRecUsgPanel.Visible = true;

            prvOtherFilesUsgLabel.Visible = true;

            prvOtherFilesUsgPanel.Visible = true;

            prvFreeSpaceLabel.Visible = true;

            prvFreeSpacePanel.Visible = true;

            prvLockCheckBox.Visible = true;

            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
            {
                prvDriveLevel[locDrivesCounter].Visible = true;

                prvAdjustButton[locDrivesCounter].Visible = true;
                if (prvWarningLabelEnabled[locDrivesCounter] == true)
                {
                    prvWarningLabel[locDrivesCounter].Visible = true;
                }
            }
        }

        /// <summary>
        /// Keeps the checkbox and Adjust buttons inert until a config store is set; called from
        /// pubInitializeControl once the widgets exist.
        /// </summary>
        private void prvDisableControls()
        {
            prvLockCheckBox.Enabled = false;
            if (!prvIsDrivesLevelsValid())
                return;
            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
            {
                prvAdjustButton[locDrivesCounter].Enabled = false;
            }
        }

        /// <summary>
        /// Counterpart called by prvInitializeConfigParameters once a config store is present, so
        /// clicks can be written.
        /// </summary>
        private void prvEnableControls()
        {
            prvLockCheckBox.Enabled = true;
            if (!prvIsDrivesLevelsValid())
                return;
            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
            {
                prvAdjustButton[locDrivesCounter].Enabled = true;
            }
        }

        /// <summary>
        /// Hides all drive widgets including every warning; prvWarningLabelEnabled is left as is so
        /// showing again restores the warnings.
        /// </summary>
        private void prvHideDrivesLevels()
        {
            if (!prvIsDrivesLevelsValid())
                return;
            prvDiskSizeLabel.Visible = false;
            prvAllocLabel.Visible = false;
            prvAllocPanel.Visible = false;
            prvActRecUsgLabel.Visible = false;
            prvActRecUsgPanel.Visible = false;
            prvOtherFilesUsgLabel.Visible = false;
            prvOtherFilesUsgPanel.Visible = false;
            prvFreeSpaceLabel.Visible = false;
            prvFreeSpacePanel.Visible = false;
            prvLockCheckBox.Visible = false;
            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
            {
                prvDriveLevel[locDrivesCounter].Visible = false;
                prvAdjustButton[locDrivesCounter].Visible = false;
                prvWarningLabel[locDrivesCounter].Visible = false;
            }
        }

        /// <summary>
        /// Menu handler for the lines view; the switch also updates both check marks.
        /// </summary>
        private void OnLinesInfo(Object sender, System.EventArgs e)
        {
            prvSwitchViewMode(ViewModes.vuMetersView);
        }

        /// <summary>
        /// Menu handler for the drive view.
        /// </summary>
        private void OnLoggerStatus(Object sender, System.EventArgs e)
        {
            prvSwitchViewMode(ViewModes.loggerStatusView);
        }

        /// <summary>
        /// Both layouts are recomputed on every resize, not just the visible one, so the hidden
        /// view is already placed when it is shown; each returns early if its widgets cannot be
        /// built yet.
        /// </summary>
        private void panel1_SizeChanged(object sender, EventArgs e)
        {
            prvComputeLinesLevelsSizes(((Panel)sender).Width, ((Panel)sender).Height);
            prvComputeDrivesLevelsSizes(((Panel)sender).Width, ((Panel)sender).Height);
        }

        /// <summary>
        /// Finds which drive's button was clicked by comparing the sender's name with AdjustButton
        /// plus each index. A negative ratio means the minimum free space exceeds used plus free,
        /// so only a warning box is shown; a positive ratio scales the drive's line limits; a ratio
        /// of exactly 0 changes nothing.
        /// </summary>
        private void prvAdjustButtonHandler(Object sender, System.EventArgs e)
        {
            for (int locDrivesCounter = 0; locDrivesCounter < prvDrivesNumber; locDrivesCounter++)
            {
                if (((Control)sender).Name == "AdjustButton" + locDrivesCounter.ToString())
                {
                    float locAllocIndex = prvAnalyzeAllocSpace(locDrivesCounter);
                    if (locAllocIndex < 0)
                    {
                        MessageBox.Show("There is not enough space on disk, please adjust MinDiskFreeSpace or free the disk...",
                            "Warning",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    } else if (locAllocIndex > 0)
                    {
                        // Each line limit on this drive is multiplied by 0.81 divided by the
                        // ratio. A ratio of 2.0 gives a factor of 0.405, so a 1000 Mb limit
                        // becomes 405 Mb. With nothing allocated there is nothing to scale.
                        prvSetPurgeDriveAllocSpace(locDrivesCounter, (float)(0.81 / locAllocIndex));
                    }
                    break; //only if found
                }
            }
        }

        /// <summary>
        /// Scales the drive's line limits by the given level over the cached allocation: with a
        /// cached allocation of 4000 and a level of 3000 the factor is 0.75.
        /// </summary>
        private void prvDrawDriveTriggerEvent(int parDriveNumber, float parLevel)
        {
            prvSetPurgeDriveAllocSpace(parDriveNumber, (parLevel / prvPurgeDriveAllocSpace[parDriveNumber]));
        }

        /// <summary>
        /// Flips the cached flag and writes yes or no to UseRelativeMinFreeSpace in the system
        /// section. Without a config store nothing is written and the flag is left unchanged.
        /// </summary>
        private void prvLockCheckBoxHandler(Object sender, System.EventArgs e)
        {
            if (prvILoggerConfig == null)
                return;
            if (prvUseRelativeMinFreeSpace == true)
            {
                prvUseRelativeMinFreeSpace = false;
                prvILoggerConfig.SetParameterValue("system", "UseRelativeMinFreeSpace", "no");
            }
            else
            {
                prvUseRelativeMinFreeSpace = true;
                prvILoggerConfig.SetParameterValue("system", "UseRelativeMinFreeSpace", "yes");
            }
        }

        //
        // IPurgeEvent interface
        //

        public void pubPurgeEvent(PurgeEventArgs locEvent)
        {
        }

        /// <summary>
        /// Moves the line's meter bar to the reported used space; the event's line number indexes
        /// prvLevel directly.
        /// </summary>
        public void pubPurgeLineEvent(PurgeLineEventArgs locEvent)
        {
            prvLevel[locEvent.pubLineNumber].pubSetdBmLevel((float)locEvent.pubUsedDiskSpace);
        }

        public void pubPurgeDriveEvent(PurgeDriveEventArgs locEvent)
        {
            // The labels and the chart are updated on the UI thread.
            if (panel1.InvokeRequired)
            {
                // Re-enters this method on the UI thread and returns, so the update body runs
                // once, on the thread that owns the widgets.
                Invoke(new dlgPurgeDriveEvent(pubPurgeDriveEvent), locEvent);
                return;
            }
            Trace.WriteLine("CPurgeControl.pubPurgeDriveEvent: " +
                            locEvent.pubDrive.ToString() + " chn: " +
                            locEvent.pubChannelNumber.ToString() + " free: " +
                            locEvent.pubFreeDiskSpace.ToString() + " used: " +
                            locEvent.pubUsedDiskSpace.ToString());
            // The drive index is taken from the event's channel number and indexes all per-drive
            // arrays.
            int locDriveNumber = locEvent.pubChannelNumber;
            prvPurgeDriveUsedSpace[locDriveNumber] = locEvent.pubUsedDiskSpace;
            prvPurgeDriveFreeSpace[locDriveNumber] = locEvent.pubFreeDiskSpace;
            // The warning is re-evaluated with the new used and free figures before the chart is
            // redrawn; the cached allocation and minimum free space are not touched by the event.
            prvCorrectAllocMessage(locDriveNumber);

            // Same figures as in prvInitializeDrivesLevels, with the total taken from the cache
            // rather than from the event; the disk size label is left as is.
            int tt = prvPurgeDriveSize[locDriveNumber]; //total
            int uu = prvPurgeDriveFreeSpace[locDriveNumber];  //free
            int ar = prvPurgeDriveUsedSpace[locDriveNumber];    //actual recording
            int od = tt - ar - prvPurgeDriveFreeSpace[locDriveNumber];    //other files
            int ad = prvPurgeDriveAllocSpace[locDriveNumber]; //allocated space
            // Same floor as at build time: the shown allocation is at least used plus free minus
            // minimum free.
            if (ad < ar + prvPurgeDriveFreeSpace[locDriveNumber] - prvMinPurgeDriveFreeSpace[locDriveNumber])
                ad = ar + prvPurgeDriveFreeSpace[locDriveNumber] - prvMinPurgeDriveFreeSpace[locDriveNumber];
            prvAllocLabel.Text = prvAllocString + " (" + ad.ToString() + "Mb)";
            prvOtherFilesUsgLabel.Text = prvOtherFilesUsgString + " (" + od.ToString() + "Mb)";
            prvFreeSpaceLabel.Text = prvFreeSpaceString + " (" + uu.ToString() + "Mb)";
            prvActRecUsgLabel.Text = prvActRecUsgString + " (" + ar.ToString() + "Mb)";
            prvDriveLevel[locDriveNumber].pubDiskParams(tt, od, uu, ar, ad);
        }

        /// <summary>
        /// A drive count change rebuilds the drive widgets through prvReinitializeDrives,
        /// marshalled to the UI thread when needed because the rebuild creates and removes
        /// controls.
        /// </summary>
        public void pubPurgeDrivesNumberEvent(PurgeDrivesNumberEventArgs locEvent)
        {
            if (panel1.InvokeRequired)
            {
                prvReinitializeDrivesDelegate locprvReinitializeDrivesDelegate = new prvReinitializeDrivesDelegate(prvReinitializeDrives);
                object[] locParams = { locEvent.pubPurgeDrivesNumber };
                Invoke(locprvReinitializeDrivesDelegate, locParams);
            }
            else
                prvReinitializeDrives(locEvent.pubPurgeDrivesNumber);
        }

        /// <summary>
        /// Line count changes are ignored; prvWholeLinesNumber keeps the count read earlier.
        /// </summary>
        public void pubPurgeLinesNumberEvent(PurgeLinesNumberEventArgs locEvent)
        {
        }

        /// <summary>
        /// The control receives purge events itself.
        /// </summary>
        public IPurgeEvent pubGetIPurgeEventInterface()
        {
            return this;
        }

        /// <summary>
        /// Stores the purge source and reads both counts at once; pubInitializeControl builds
        /// widgets only if these counts are accepted, so this call needs to come first.
        /// </summary>
        public void pubSetPurgeControlInterface(IPurgeControl parPurgeControl)
        {
            prvPurgeControl = parPurgeControl;
            prvGetCommonParameters();
        }

        public void pubValidate()
        {
        }

        /// <summary>
        /// Multiplies every line limit on this drive by cff, truncating toward zero and never going
        /// below 1, then writes all the changed MaxMegaBytes values in one batch. With limits 300
        /// and 500 and a factor of 0.5 the new limits are 150 and 250 and the drive's cached
        /// allocation becomes 400; a factor that turns 300 into 0 leaves 1. Without a config store
        /// nothing changes.
        /// </summary>
        private void prvSetPurgeDriveAllocSpace(int parDriveNumber, float cff)
        {
            if (prvILoggerConfig == null)
                return;
            ArrayList locChangedParametersValues = new ArrayList();
            // The drive's cached allocation becomes the sum of the new limits, so the next Adjust
            // starts from them.
            prvPurgeDriveAllocSpace[parDriveNumber] = 0;
            for (int locLines = 0; locLines < prvWholeLinesNumber; locLines++)
            {
                if (prvLineStoragePathSettingName[locLines] == prvPurgeStoragePathSettingName[parDriveNumber])
                {
                    Parameter_Value1 locParameterValue1 = new Parameter_Value1();
                    locParameterValue1.pubSectionName = "Line" + (locLines + 1).ToString("D2");
                    locParameterValue1.pubParameterName = "MaxMegaBytes";
                    prvLineAllocSpace[locLines] = (int)(cff * prvLineAllocSpace[locLines]);
                    if (prvLineAllocSpace[locLines] <= 0)
                        prvLineAllocSpace[locLines] = 1;
                    locParameterValue1.pubParameterValue = prvLineAllocSpace[locLines].ToString();
                    prvPurgeDriveAllocSpace[parDriveNumber] += prvLineAllocSpace[locLines];
                    locChangedParametersValues.Add(locParameterValue1);
                }
            }
            // The batch is written even when no line matched and the list is empty.
            prvILoggerConfig.SetParameterValues1(locChangedParametersValues);
        }

        /// <summary>
        /// Applies config to the built widgets: enables the drive controls, loads each meter's
        /// allowed modes, sets each line's limit, mode and name, scales every meter range to the
        /// largest limit, and syncs the checkbox. It returns at once without a config store or when
        /// either count is 0. It reads prvLevel and the per-line arrays that
        /// prvInitializeLinesLevels creates; any exception is traced and the remaining steps are
        /// skipped.
        /// </summary>
        private void prvInitializeConfigParameters()
        {
            if (prvILoggerConfig == null || prvWholeLinesNumber == 0 || prvDrivesNumber == 0)
                return;
            try {
                // Allowed values of the Mode setting come from the generic Line section and are
                // offered to every line.
                Parameter_Info locParameter_Info = prvILoggerConfig.GetParameter_InfoByName("Line", "Mode");
                prvEnableControls();
                if (locParameter_Info != null)
                {
                    ArrayList locParameterPossibleValue = locParameter_Info.pubParameterPossibleValue;
                    for (int locLineCounter = 0; locLineCounter < prvWholeLinesNumber; locLineCounter++)
                    {
                        prvLevel[locLineCounter].pubResetModes();
                        for (int locValuesCounter = 0; locValuesCounter < locParameterPossibleValue.Count; locValuesCounter++)
                        {
                            prvLevel[locLineCounter].pubAddRecMode(prvCollapseLineMode(locParameterPossibleValue[locValuesCounter].ToString()));
                        }
                    }
                }
                else
                {
                    Trace.WriteLine("Error: pubSetLoggerConfigInterface:locParameter_Info==null");
                }
                int locMaxValue = 0;
                for (int locLineCounter = 0; locLineCounter < prvWholeLinesNumber; locLineCounter++)
                {
                    String locSectionName = "Line" + (locLineCounter + 1).ToString("D2");
                    // Line limits come from prvPurgeControl, not from the config, and are cached
                    // for trigger drags and Adjust scaling.
                    prvLineAllocSpace[locLineCounter] = prvPurgeControl.pubGetLineAllocSpace(0, locLineCounter);
                    if (locMaxValue < prvLineAllocSpace[locLineCounter])
                        locMaxValue = prvLineAllocSpace[locLineCounter];
                    prvLevel[locLineCounter].pubSetTriggerLevel((float)prvLineAllocSpace[locLineCounter]);
                    String locParameterValue = prvILoggerConfig.GetParameterValue(locSectionName, "Mode");
                    prvLevel[locLineCounter].pubSetLineMode(prvCollapseLineMode(locParameterValue));
                    locParameterValue = prvILoggerConfig.GetParameterValue(locSectionName, "ChannelName");
                    prvLevel[locLineCounter].pubSetLineName(locParameterValue);
                    if (prvILoggerConfig != null)
                    {
                        prvLevel[locLineCounter].pubEnableChangeTriggerLevel(true);
                        prvLevel[locLineCounter].pubEnableTriggerLevelText(true);
                    }
                }
                // Every meter gets the same range, 1.2 times the largest limit truncated: with
                // limits 300, 500 and 450 the range is 600, so the highest trigger sits at five
                // sixths of the scale.
                locMaxValue = (int)(locMaxValue * 1.2);
                for (int locLineCounter = 0; locLineCounter < prvWholeLinesNumber; locLineCounter++)
                {
                    prvLevel[locLineCounter].pubSetVuLevelRange((float)locMaxValue);
                }
                String locParameterValueString = prvILoggerConfig.GetParameterValue("system", "UseRelativeMinFreeSpace");
                prvUseRelativeMinFreeSpace = false;
                // Only a yes in any letter case turns the flag on; a missing value or anything
                // else leaves it off.
                if ((locParameterValueString != null) && (locParameterValueString.ToLower() == "yes"))
                {
                    prvUseRelativeMinFreeSpace = true;
                }
                // Setting Checked from code raises no Click, so this does not write the setting
                // back through prvLockCheckBoxHandler.
                prvLockCheckBox.Checked = prvUseRelativeMinFreeSpace;
            } catch (Exception err)
            {
                Trace.WriteLine("Some exception in the prvInitializeConfigParameters()" + err.ToString());
            }
        }

        /// <summary>
        /// Stores the config store and applies it at once; calling it again reloads modes, names
        /// and limits into the existing meters.
        /// </summary>
        public void pubSetLoggerConfigInterface(ILoggerConfig parILoggerConfig)
        {
            prvILoggerConfig = parILoggerConfig;
            prvInitializeConfigParameters();
        }

        public void pubCheckConfiguration()
        {
        }

        #region Component Designer generated code

        /// <summary>
        /// InitializeComponent never assigns components, so only base disposal runs, which disposes
        /// panel1 and the widgets still attached to it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only panel1, docked to fill the control; every other widget is created later in
        /// code.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(150, 150);
            this.panel1.TabIndex = 0;
            // 
            // CPurgeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "CPurgeControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
