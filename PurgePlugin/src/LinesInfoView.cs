/*
 * Shows one VuMeter per recording line, stacked vertically on a black panel that fills its parent.
 * Each meter shows a line's used space against its allocated limit. Edits made on a meter (limit,
 * mode or name) are written straight back to that line's section in loggerConfig. UpdateConfig
 * rereads the settings and recreates the meters only when the line count changes. LinePurged
 * updates the used space of a single line.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PurgePluginTypes;
using VuMeterLibrary;
using ConfigPluginTypes;

namespace PurgePlugin
{
    class LinesInfoView: Panel
    {

        ILoggerConfig loggerConfig;
        IPurgeControl purgeInfo;
        VuMeter[] levels;

        public LinesInfoView(ILoggerConfig loggerconfig, IPurgeControl purgeinfo)
        {
            loggerConfig = loggerconfig;
            purgeInfo = purgeinfo;
            RebuildView();
            BackColor = System.Drawing.Color.Black;
            Dock = DockStyle.Fill;
            // Attached after the first build, so later size changes re-divide the panel height
            // among the meters.
            Resize += new EventHandler(this_Resize);
        }
        /// <summary>
        /// Computes the scale ceiling shared by all meters: the largest line allocation plus 20
        /// percent. Example: a largest allocation of 5000 gives 6000, so that line's limit sits at
        /// about 83 percent of the scale. With no lines it returns 0.
        /// </summary>
        int GetMaxAllocSpace()
        {
            int max = 0;
            int N = purgeInfo.pubGetPurgeLinesNumber();
            for (int i = 0; i < N; i++)
            {
                int v = purgeInfo.pubGetLineAllocSpace(0, i);
                if (max < v)
                    max = v;
            }
            return (int)(max*1.2);
        }

        void RecreateView()
        {
            // Old meters are detached and then disposed before new ones replace them.
            Controls.Clear();
            if (levels != null)
                foreach (VuMeter old in levels)
                    old.Dispose();
            int numlines = purgeInfo.pubGetPurgeLinesNumber();
            levels = new VuMeter[numlines];
            int alloc = GetMaxAllocSpace();
            // The allowed values of the Line/Mode parameter, which are later turned into short
            // codes and offered by each meter.
            System.Collections.ArrayList modes = loggerConfig.GetParameter_InfoByName("Line", "Mode").pubParameterPossibleValue;
            for (int i = 0; i < numlines; i++)
            {
                VuMeter v = levels[i] = new VuMeter();
                Color linecolor = Color.FromArgb(50, 200, 0);
                v.Size = new Size(1000, 100);
                v.pubSetFirstBrushGrayColor(linecolor);
                v.pubSetSecondBrushGrayColor(linecolor);
                v.pubSetThirdBrushGrayColor(linecolor);
                v.pubSetTriggerPointyColor(Color.White);
                v.pubSetLevelHangOnColor(Color.White);
                v.pubSetLevelHangOffColor(Color.White);
                v.pubSetCommonColor(Color.White);

                v.pubSetVuLevelPrecision("f0");
                v.pubSetLevelPostfix(" Mb");
                v.pubSetBarType(true);
                v.pubSetLineNumber(i);
                // The display name here has the "Line1" form; RebuildView replaces it with the
                // ChannelName setting.
                v.pubSetLineName("Line" + (i + 1));
                // The mode starts as "OFF", and RebuildView sets the configured mode right
                // afterwards.
                v.pubSetLineMode(Utils.CollapseLineMode("disable"));
                v.pubEnableTriggerLevel(true);
                v.pubEnableChangeTriggerLevel(true);
                v.pubEnableTriggerLevelText(true);
                v.pubSetVuLevelMin(0);
                v.pubSetGreenVuLevel(1);
                v.pubSetYellowVuLevel(1);
                v.pubSetLevelWigth(80);

                v.pubTriggerLevelHandler += new TriggerLevelHandlerI(levels_TriggerLevelChanged);
                v.pubLineModeHandler += new LineModeHandlerI(levels_LineModeChanged);
                v.pubLineNameHandler += new LineNameHandlerI(levels_LineNameChanged);
                
                v.pubSetTriggerLevel(700);
                v.pubSetdBmLevel(purgeInfo.pubGetLineUsedSpace(0, i));
                v.pubSetTriggerLevel(purgeInfo.pubGetLineAllocSpace(0, i));
                // Clears the mode list and refills it from the configuration's allowed values, in
                // collapsed form.
                v.pubResetModes();
                for (int j = 0; j < modes.Count; j++)
                    v.pubAddRecMode(Utils.CollapseLineMode( modes[j].ToString()));
                Controls.Add(v);               
            }
            // Meter positions depend on the current panel height, so they are computed here and
            // again on every Resize.
            RearrangeLevels();
        }
        void RebuildView()
        {
            // Meters are recreated only when the line count has changed; otherwise the existing
            // ones are reused and refreshed below.
            if (levels == null || levels.Length != purgeInfo.pubGetPurgeLinesNumber())
                RecreateView();
            int alloc = GetMaxAllocSpace();
            for (int i = 0; i < levels.Length; i++)
            {
                VuMeter v = levels[i];
                // Sections are named with two digits, e.g. line index 0 gives "Line01".
                String section = "Line" + (i + 1).ToString("D2");
                String mode = Utils.CollapseLineMode(loggerConfig.GetParameterValue(section, "Mode"));
                v.pubSetLineMode(mode);
                v.pubSetLineName(loggerConfig.GetParameterValue(section, "ChannelName"));
                v.pubSetVuLevelRange(alloc);
                v.pubSetTriggerLevel(purgeInfo.pubGetLineAllocSpace(0, i));
            }
        }
        void RearrangeLevels()
        {
            // With no meters there is nothing to place, and the height division below would divide
            // by zero.
            if (levels.Length == 0)
                return;
            // The height minus a 2 px border on each side is split evenly. Example: a 404 px panel
            // with 4 lines gives 100 px meters at y = 2, 102, 202 and 302.
            int lHeight = (Height - 4) / levels.Length;
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i].Size = new Size(this.Width-4, lHeight);
                levels[i].Location = new Point(2, 2 + i * lHeight);
            }
        }
        public void LinePurged(int linenum, int usedspace)
        {
            // Unknown line indexes are ignored without logging.
            if (linenum < 0 || linenum >= levels.Length)
                return;
            levels[linenum].pubSetdBmLevel(usedspace);
        }
        public void UpdateConfig()
        {
            RebuildView();
        }

        void this_Resize(object sender, EventArgs etc)
        {
            RearrangeLevels();
        }
        void levels_TriggerLevelChanged(int linenum, float level)
        {
            // Writes the level back truncated to whole megabytes, e.g. 1234.9 is stored as "1234".
            loggerConfig.SetParameterValue("Line" + (linenum + 1).ToString("D2"), "MaxMegaBytes", ((int)level).ToString());
        }
        void levels_LineModeChanged(int linenum, string mode)
        {
            // The meter works with short codes, so the mode is expanded to its full name before it
            // is stored.
            loggerConfig.SetParameterValue("Line" + (linenum + 1).ToString("D2"), "Mode", Utils.ExpandLineMode(mode));
        }
        void levels_LineNameChanged(int linenum, string name)
        {
            loggerConfig.SetParameterValue("Line" + (linenum + 1).ToString("D2"), "ChannelName", name);
            
        }
    }
}
