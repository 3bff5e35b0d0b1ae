/*
 * Shows VU meters for the logger's lines, grouped by channel, plus a status page of version
 * labels, and switches between those views. SetChannels builds one meter per line in a jagged
 * array, and both line views place those same meter objects as their child controls.
 * ShowCurrentView picks the visible view (single page, tabbed per channel, or status) and
 * reattaches the meters. Events from each meter are passed on as this control's events, carrying
 * the channel, the line within the channel and the global line number. ViewUtils stacks the meters
 * inside each container as equal-height strips.
 */
using System;
using System.Windows.Forms;
using VuMeterLibrary;
using System.Drawing;

namespace LoggerPlugin
{
    public class CControl : UserControl
    {
        public enum ViewMode
        {
            Lines,
            Status
        }

        public enum LinesViewMode
        {
            MultiPage,
            SinglePage
        }

        /// <summary>
        /// Indexed as lines[channel][line]; null until SetChannels. CControl creates and disposes
        /// the meters, while the views only hold them as child controls.
        /// </summary>
        private LineViewData[][] lines = null;
        /// <summary>
        /// All three views are made once, live for the whole control and overlap each other;
        /// ShowCurrentView decides which one is visible.
        /// </summary>
        private MultiPageLinesView multipageview = new MultiPageLinesView();
        private SinglePageLinesView singlepageview = new SinglePageLinesView();
        private StatusView statusview = new StatusView();

        /// <summary>
        /// Handlers get the channel and the line index within it, both from when the meter was
        /// built, plus the global line number the meter passes along.
        /// </summary>
        public delegate void LineTriggerLevelChangedHandler(Object sender, int channel, int line, int global_line, float value);
        public event LineTriggerLevelChangedHandler LineTriggerLevelChanged;

        public delegate void LineRecordingModeChangedHandler(Object sender, int channel, int line, int global_line,String voxmode);
        public event LineRecordingModeChangedHandler LineRecordingModeChanged;

        public delegate void LineNameChangedHandler(Object sender, int channel, int line, int global_line, String name);
        public event LineNameChangedHandler LineNameChanged;
       
        /// <summary>
        /// Because the constructor hides every view, these defaults show nothing until
        /// ShowCurrentView first runs (through SetChannels, SetViewMode or SetLinesViewMode).
        /// </summary>
        private ViewMode view_mode=ViewMode.Lines;
        private LinesViewMode lines_view_mode = LinesViewMode.MultiPage;

        /// <summary>
        /// Each view is docked to fill the same area and starts hidden, so at most one of them is
        /// visible at any time.
        /// </summary>
        public CControl()
        {
            SuspendLayout();

            this.Controls.Add(multipageview);
            multipageview.Dock = DockStyle.Fill;
            multipageview.Hide();

            this.Controls.Add(singlepageview);
            singlepageview.Dock = DockStyle.Fill;
            singlepageview.Hide();

            this.Controls.Add(statusview);
            statusview.Dock = DockStyle.Fill;
            statusview.Hide();

            Dock = DockStyle.Fill;
            Show();
            ResumeLayout();
        }

        /// <summary>
        /// Applies view_mode and lines_view_mode. In status mode the meters stay inside whichever
        /// line view last held them, which is now hidden.
        /// </summary>
        private void ShowCurrentView()
        {
            if (view_mode == ViewMode.Lines)
            {
                statusview.Hide();
                LinesView shown, hidden;
                if (lines_view_mode == LinesViewMode.SinglePage)
                {
                    hidden = multipageview;
                    shown = singlepageview;
                }
                else
                {
                    hidden = singlepageview;
                    shown = multipageview;
                }
                // If the wanted view is already the only visible one, it just refreshes. Otherwise
                // the other view is emptied before the wanted one takes the meters, because a
                // WinForms control can have only one parent.
                if (shown.Visible && !hidden.Visible)
                    shown.UpdateMeters(lines);
                else
                {
                    hidden.Hide();
                    hidden.DetachMeters();
                    shown.Show();
                    shown.AttachMeters(lines);
                }
            }
            else
            {
                singlepageview.Hide();
                multipageview.Hide();
                statusview.Show();
            }
        }
        
        /// <summary>
        /// linescount[i] is the number of lines in channel i. Every call throws away all meters and
        /// builds new ones, so names, levels, modes and range settings must be applied again
        /// afterwards.
        /// </summary>
        public void SetChannels(int[] linescount)
        {
            ResetVuMeters(linescount);
        }

        /// <summary>
        /// Detaches the meters from both views and disposes them before replacing the array, so the
        /// old meters no longer sit in any container. Every line starts out visible.
        /// </summary>
        private void ResetVuMeters(int[] linescount)
        {
            singlepageview.DetachMeters();
            multipageview.DetachMeters();
            if (lines != null)
                foreach (LineViewData[] channel in lines)
                    foreach (LineViewData line in channel)
                        line.meter.Dispose();
            lines = new LineViewData[linescount.Length][]; 
            int global_line = 0;
            for (int ch = 0; ch < linescount.Length; ch++)
            {
                lines[ch] = new LineViewData[linescount[ch]];
                for (int line = 0; line < linescount[ch]; line++)
                {
                    VuMeter m = new VuMeter();
                    m.pubSetLineNumber(global_line);
                    // A lambda captures the for-loop variables themselves, not their values at
                    // that moment. Copying them fixes the channel and line that each meter
                    // reports; without the copies every handler would see the final values.
                    int c_ch = ch;
                    int c_line = line;
                    m.pubTriggerLevelHandler+=(nr, level)=>
                    {
                        // Nothing is raised while no one has subscribed, here and below.
                        LineTriggerLevelChanged?.Invoke(this, c_ch, c_line, nr, level);
                    };
                    m.pubLineModeHandler += (n, mode) =>
                    {
                        LineRecordingModeChanged?.Invoke(this, c_ch, c_line, n, mode);
                    }; 
                    m.pubLineNameHandler += (n, name) =>
                    {
                        LineNameChanged?.Invoke(this, c_ch, c_line, n, name);
                    };
                    // A new line starts visible, so it appears in a view until SetLineVisibility
                    // hides it.
                    lines[ch][line] = new LineViewData(m, true, global_line);
                    global_line++;
                }
            }
            ShowCurrentView();
        }

        public void SetLineTriggerLevel(int ch, int line, int value)
        {
            // Calls made before SetChannels, or with a channel or line past the end of the array,
            // are ignored. The per-line setters below use the same guard.
            if (lines == null || lines.Length <= ch || lines[ch].Length<=line)
                    return;
            lines[ch][line].meter.pubSetTriggerLevel(value);
        }

        public void SetLineTriggerLevelEnabled(int ch, int line, bool enabled)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                    return;
            // One flag sets both whether the trigger level can be changed and whether it is
            // enabled.
            lines[ch][line].meter.pubEnableChangeTriggerLevel(enabled);
            lines[ch][line].meter.pubEnableTriggerLevel(enabled);
        }

        public void SetLineName(int ch, int line, String name)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            lines[ch][line].meter.pubSetLineName(name);
        }

        public void SetLineVisibility(int ch, int line, bool visible)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            // The view is rebuilt only on a real change, because ShowCurrentView re-adds every
            // available meter and lays them out again.
            if (lines[ch][line].avail != visible)
            {
                lines[ch][line].avail = visible;
                ShowCurrentView();
            }
        }

        public void SetLineLocalPath(int ch, int line, String path)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            lines[ch][line].meter.pubSetLinePath(path);
        }

        public void SetLineRecordingMode(int ch, int line, String mode)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            lines[ch][line].meter.pubSetLineMode(mode);
        }

        public void SetLineRecordingModes(int ch, int line,String[] modes)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            lines[ch][line].meter.pubSetRecModes(modes);
        }

        public void SetLineLevel(int ch, int line, int level)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            lines[ch][line].meter.pubSetdBmLevel(level);
        }

        public void SetLineActive(int ch, int line, bool isactive)
        {
            if (lines == null || lines.Length <= ch || lines[ch].Length <= line)
                return;
            lines[ch][line].meter.pubSetEnabledRecord(isactive);
        }

        /// <summary>
        /// This and the other range setters below reach only the meters that exist now. Meters
        /// built by a later SetChannels do not get the value, so call these after SetChannels.
        /// </summary>
        public void SetMinLevel(float level)
        {
            if (lines != null)
            {
                for (int ch = 0; ch < lines.Length; ch++)
                    for (int line = 0; line < lines[ch].Length; line++)
                        lines[ch][line].meter.pubSetVuLevelMin(level);
            }
        }

        public void SetGreenLevel(float level)
        {
            if (lines != null)
            {
                for (int ch = 0; ch < lines.Length; ch++)
                    for (int line = 0; line < lines[ch].Length; line++)
                        lines[ch][line].meter.pubSetGreenVuLevel(level);
            }

        }

        public void SetYellowLevel(float level)
        {
            if (lines != null)
            {
                for (int ch = 0; ch < lines.Length; ch++)
                    for (int line = 0; line < lines[ch].Length; line++)
                        lines[ch][line].meter.pubSetYellowVuLevel(level);
            }
        }

        public void SetLevelRange(float range)
        {
            if (lines != null)
            {
                for (int ch = 0; ch < lines.Length; ch++)
                    for (int line = 0; line < lines[ch].Length; line++)
                        lines[ch][line].meter.pubSetVuLevelRange(range);
            }

        }

        public void SetLevelPrecision(String precision)
        {
            if (lines != null)
            {
                for (int ch = 0; ch < lines.Length; ch++)
                    for (int line = 0; line < lines[ch].Length; line++)
                        lines[ch][line].meter.pubSetVuLevelPrecision(precision);
            }
        }

        /// <summary>
        /// The status setters write straight to labels that exist from construction, so they work
        /// even before SetChannels.
        /// </summary>
        public void SetLoggerModel(String model)
        {
            statusview.SetLoggerModel(model);
        }

        public void SetServiceVersion(String ver)
        {
            statusview.SetServiceVersion(ver);
        }

        public void  SetAdapterVersion(String ver)
        {
            statusview.SetAdapterVersion(ver);
        }
        
        public void  SetDriverVersion(String ver)
        {
            statusview.SetDriverVersion(ver);
        }
  
        public void  SetFirmwareVersion(String ver)
        {
            statusview.SetFirmwareVersion(ver);
        }

        public void  SetHardwareVersion(String ver)
        {
            statusview.SetHardwareVersion(ver);
        }

        /// <summary>
        /// The new mode takes effect at once; the status view does not depend on the meters.
        /// </summary>
        public void SetViewMode(ViewMode mode)
        {
            view_mode = mode;
            ShowCurrentView();
        }

        public void SetLinesViewMode(LinesViewMode mode)
        {
            lines_view_mode = mode;
            ShowCurrentView();
        }

        public void Reset()
        { }
        public void Validate()
        { }
    }

    /// <summary>
    /// DetachMeters empties the view of meters without disposing them. AttachMeters puts in only
    /// the lines marked avail. In both implementations UpdateMeters is a full reattach.
    /// </summary>
    public abstract class LinesView : UserControl
    {
        public abstract void DetachMeters();
        public abstract void AttachMeters(LineViewData[][] lines);
        public abstract void UpdateMeters(LineViewData[][] lines);        
    }
        
    class SinglePageLinesView : LinesView
    {
        public SinglePageLinesView()
        {
            BorderStyle = BorderStyle.Fixed3D;
            this.Resize += this_Resize;
            this.BackColor = System.Drawing.Color.Black;
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// A resize recomputes the meter strips so they keep filling the new client area.
        /// </summary>
        void this_Resize(object sender, EventArgs e)
        {
            ViewUtils.DoManualLayoutOfMeters((Control)sender);
        }
        
        public override void AttachMeters(LineViewData[][] lines)
        {
            // Clears first, so repeated calls never add a meter twice. Before SetChannels there
            // are no meters to attach.
            DetachMeters();
            if (lines == null)
                return;
            for (int ch = 0; ch < lines.Length; ch++)
                for (int line = 0; line < lines[ch].Length; line++)
                    if (lines[ch][line].avail)
                        Controls.Add(lines[ch][line].meter);
            ViewUtils.DoManualLayoutOfMeters(this);
        }

        public override void DetachMeters()
        {
            // Clear removes the meters but does not dispose them; CControl keeps them and disposes
            // them in ResetVuMeters.
            Controls.Clear();
        }
        
        public override void UpdateMeters(LineViewData[][] lines)
        {
            AttachMeters(lines);
        }
    }
       
    class MultiPageLinesView : LinesView
    {
        TabControl tabctl = new TabControl();

        public MultiPageLinesView()
        {
            Controls.Add(tabctl);
            tabctl.Dock = DockStyle.Fill;
        }

        public override void DetachMeters()
        {
            // Meters are taken off each page first. Disposing a control also disposes its
            // children, so disposing a page that still held meters would destroy meters CControl
            // still uses.
            for (int i = 0; i < tabctl.TabPages.Count; i++)
                tabctl.TabPages[i].Controls.Clear();
            // Disposing a page also takes it out of the tab control.
            while (tabctl.TabPages.Count > 0)
                tabctl.TabPages[0].Dispose();
            tabctl.TabPages.Clear();
        }


        /// <summary>
        /// Builds one tab per channel that has at least one available line, each tab laid out on
        /// its own.
        /// </summary>
        public override void AttachMeters(LineViewData[][] lines)
        {
            DetachMeters();
            if (lines == null)
                return;
            tabctl.TabPages.Clear();
            for (int i = 0; i < lines.Length; i++)
            {
                TabPage page = new TabPage();
                // Channels are numbered from zero, so the first tab reads "Channel 0".
                page.Text = "Channel " + i;
                page.Dock = DockStyle.Fill;
                page.BackColor = System.Drawing.Color.Black;
                // Each page lays out its own meters again whenever it is resized.
                page.Resize += (object sender, EventArgs e) => 
                {
                    ViewUtils.DoManualLayoutOfMeters((Control)sender);
                };

                for (int j = 0; j < lines[i].Length; j++)
                    if (lines[i][j].avail)
                        page.Controls.Add(lines[i][j].meter);
                // A channel whose lines are all hidden gets no tab, so tab positions need not
                // match channel numbers.
                if (page.Controls.Count > 0)
                {
                    tabctl.TabPages.Add(page);
                    ViewUtils.DoManualLayoutOfMeters(page);
                }
                else
                    page.Controls.Clear();
            }
        }

        public override void UpdateMeters(LineViewData[][] lines)
        {
            AttachMeters(lines);
        }
    }

    /// <summary>
    /// Six white labels on black, stacked down the left edge. Each label is empty until its setter
    /// adds a caption and a value.
    /// </summary>
    public class StatusView : UserControl
    {
        private Label lblLoggerModel;
        private Label lblServiceVer;
        private Label lblAdapterVer;
        private Label lblDriverVer;
        private Label lblFirmwareVer;
        private Label lblHardwareVer;

        public StatusView()
        {
            BackColor = System.Drawing.Color.Black;
            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.Fixed3D;
            InitializeControls();
        }

        private Label CreateLabel(int x, int y)
        {
           return new Label()
            {
                Location = new Point(x, y),
                Text = "",
                ForeColor = System.Drawing.Color.White,
                AutoSize = true
            };
        }
 

        public void InitializeControls()
        {
            SuspendLayout();

            const int leftoffset = 10;
            const int topoffset = 10;
            // The labels land at y = 10, 40, 70, 100, 130 and 160.
            const int vertstep = 30;

            int y = topoffset;
            lblLoggerModel = CreateLabel(leftoffset, y); y += vertstep;
            lblServiceVer = CreateLabel(leftoffset, y); y += vertstep;
            lblAdapterVer = CreateLabel(leftoffset, y); y += vertstep;
            lblDriverVer = CreateLabel(leftoffset, y); y += vertstep;
            lblFirmwareVer = CreateLabel(leftoffset, y); y += vertstep;
            lblHardwareVer = CreateLabel(leftoffset, y);

            Controls.Add(lblLoggerModel);
            Controls.Add(lblServiceVer);
            Controls.Add(lblAdapterVer);
            Controls.Add(lblDriverVer);
            Controls.Add(lblFirmwareVer);
            Controls.Add(lblHardwareVer);
            ResumeLayout();
        }

        public void SetLoggerModel(String model)
        {
            lblLoggerModel.Text = "Logger model: "+model;
        }

        public void SetServiceVersion(String ver)
        {
            lblServiceVer.Text = "Service version: " + ver;
        }

        public void SetAdapterVersion(String ver)
        {
            lblAdapterVer.Text = "Adapter version: " + ver;
        }
        
        public void SetDriverVersion(String ver)
        {
            lblDriverVer.Text = "Driver version: " + ver;
        }
  
        public void SetFirmwareVersion(String ver)
        {
            lblFirmwareVer.Text = "Firmware version: " + ver;
        }

        public void SetHardwareVersion(String ver)
        {
            lblHardwareVer.Text = "Hardware version: " + ver;
        }

    }

    /// <summary>
    /// Pairs a meter with avail, which decides whether the line views place that meter.
    /// </summary>
    public class LineViewData
    {
        private int global_number;
        public VuMeter meter;
        public bool avail;

        public LineViewData(VuMeter m, bool av, int gnum)
        {
            global_number = gnum;
            meter = m;
            avail = av;
        }
    }
    
    public static class ViewUtils
    {
        /// <summary>
        /// Every child of the container is cast to VuMeter, so the container must hold nothing but
        /// meters. Each meter gets the full client width minus the side margins, and the remaining
        /// height is split equally between them.
        /// </summary>
        public static void DoManualLayoutOfMeters(Control container)
        {
            const int margin_left=5;
            const int margin_right = 5;
            const int margin_top = 0;
            const int margin_bottom = 7;
            const int meters_interval = 0;
            
            int cnt = container.Controls.Count;
            int interval_count = cnt - 1;
            float lwidth = container.ClientSize.Width - margin_left - margin_right;
            // Example: a client area of 200×107 with 4 meters gives a width of 190 and a height of
            // (107 − 0 − 7 − 0) / 4 = 25, so the meters sit at y = 0, 25, 50 and 75.
            float lheight = (float)(container.ClientSize.Height - margin_top - margin_bottom - interval_count * meters_interval) / cnt;
            Size lsize = new Size((int)lwidth, (int)lheight);

            container.SuspendLayout();
            float y = margin_top;

            for (int i = 0; i < cnt; i++)
            {
                VuMeter m = (VuMeter)container.Controls[i];
                m.Location = new Point(margin_left, (int) y);
                m.Size = lsize;
                y += lheight + meters_interval;
            }
            container.ResumeLayout();
        }
    }
    
}
