/*
 * Draws one audio line as a level meter and turns input on it into events. Callers push state
 * through the pubSet methods, each of which stores one field; most also invalidate, so OnPaint
 * redraws from the fields, and the mode setters also rebuild the context menu. prvBarRectangle,
 * prvXOf and prvValueOf share one mapping between level values and pixels. That mapping draws the
 * bar and marker and also hit-tests and drags the marker, so painting and input stay in step.
 * Dragging runs from OnMouseDown through OnMouseMove to OnMouseUp, and name editing uses a hidden
 * child TextBox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VuMeterLibrary
{
    /// <summary>
    /// Each handler gets the meter's line number as set by pubSetLineNumber, so one handler can
    /// serve many meters.
    /// </summary>
    public delegate void TriggerLevelHandlerI(int lineNumber, float level);
    public delegate void LineModeHandlerI(int lineNumber, string mode);
    public delegate void LineNameHandlerI(int lineNumber, string name);

    /// <summary>
    /// A horizontal bar meter of one line. The head row shows the level indicator, the line name,
    /// mode and path and the recording state; below it the bar runs from the minimum to minimum +
    /// range, with the level as text on its right and the trigger level as a marker. The user
    /// drags the marker (while change is enabled), picks a mode from the context menu and edits
    /// the name in place (double-click, Enter commits, Escape cancels); each raises its event
    /// with the meter's line number.
    /// </summary>
    public class VuMeter : Control
    {
        /// <summary>
        /// Only user input raises these events; the pubSet methods change the same values silently.
        /// </summary>
        public event TriggerLevelHandlerI pubTriggerLevelHandler;
        public event LineModeHandlerI pubLineModeHandler;
        public event LineNameHandlerI pubLineNameHandler;

        /// <summary>
        /// Used only as the first argument of the events, which is why its setter does not
        /// invalidate.
        /// </summary>
        private int prvLineNumber;
        private String prvLineName = "";
        private String prvLinePath = "";
        private String prvLineMode = "";
        /// <summary>
        /// One context menu item per entry, in order; a repeated string gives a repeated item.
        /// </summary>
        private List<String> prvRecModes = new List<String>();
        private float prvTriggerLevel;
        /// <summary>
        /// Shows the marker and is required for dragging it; prvChangeTriggerLevelEnabled only
        /// gates the drag.
        /// </summary>
        private Boolean prvTriggerLevelEnabled;
        private Boolean prvChangeTriggerLevelEnabled;
        private Boolean prvTriggerLevelTextEnabled;
        /// <summary>
        /// Clamped to the bar's ends when drawn, but the level text shows the unclamped value.
        /// </summary>
        private float prvdBmLevel = -60;
        private int prvLevel;
        private Boolean prvEnabledRecord;
        /// <summary>
        /// The bar spans prvVuLevelMin to prvVuLevelMin + prvVuLevelRange, so the defaults give -60
        /// to 0; a range of 0 puts every value at the bar's left edge.
        /// </summary>
        private float prvVuLevelMin = -60;
        private float prvVuLevelRange = 60;
        /// <summary>
        /// Zone limits are level values, not pixels: with the defaults the bar's first colour runs
        /// from -60 to -20, the second up to -6 and the third above.
        /// </summary>
        private float prvGreenVuLevel = -20;
        private float prvYellowVuLevel = -6;
        /// <summary>
        /// A float.ToString format for both the level and the trigger text; "0.0" shows -12.34 as
        /// -12.3.
        /// </summary>
        private String prvVuLevelPrecision = "0.0";
        private String prvLevelPostfix = " dBm";
        // true: one solid bar; false: a bar of segments.
        private Boolean prvSolidBar;
        private Color prvFirstBrushColor = Color.LimeGreen;
        private Color prvSecondBrushColor = Color.Yellow;
        private Color prvThirdBrushColor = Color.Red;
        private Color prvTriggerPointyColor = Color.OrangeRed;
        private Color prvLevelHangOnColor = Color.Lime;
        private Color prvLevelHangOffColor = Color.DarkGreen;
        private Color prvCommonColor = Color.White;

        /// <summary>
        /// Set only in OnMouseDown when a press lands on the marker; while it is set, each mouse
        /// move moves the trigger level.
        /// </summary>
        private Boolean prvDragging;
        private ContextMenuStrip prvModeMenu = new ContextMenuStrip();
        private TextBox prvNameBox = new TextBox();

        /// <summary>
        /// Double buffering avoids flicker on the frequent level updates, and ResizeRedraw is
        /// needed because the whole layout is derived from ClientSize.
        /// </summary>
        public VuMeter()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            // Assigning the menu as ContextMenuStrip makes a right-click open the mode list.
            ContextMenuStrip = prvModeMenu;
            prvNameBox.Visible = false;
            prvNameBox.KeyDown += prvNameBoxKeyDown;
            // Leaving the box hides it without committing, so any edit is dropped.
            prvNameBox.Leave += (s, e) => prvNameBox.Visible = false;
            // A child control, so it can sit over the head row when shown.
            Controls.Add(prvNameBox);
        }

        public void pubSetLineNumber(int parLineNumber) { prvLineNumber = parLineNumber; }
        public void pubSetLineName(String parName) { prvLineName = parName; Invalidate(); }
        public void pubSetLinePath(String parPath) { prvLinePath = parPath; Invalidate(); }
        /// <summary>
        /// Rebuilding here moves the check mark to the new mode.
        /// </summary>
        public void pubSetLineMode(String parMode) { prvLineMode = parMode; prvRebuildModeMenu(); Invalidate(); }
        /// <summary>
        /// The array is copied into a new list, so later changes to the caller's array do not reach
        /// the menu.
        /// </summary>
        public void pubSetRecModes(String[] parModes) { prvRecModes = new List<String>(parModes); prvRebuildModeMenu(); }
        public void pubResetModes() { prvRecModes.Clear(); prvRebuildModeMenu(); }
        public void pubAddRecMode(String parMode) { prvRecModes.Add(parMode); prvRebuildModeMenu(); }
        public void pubSetTriggerLevel(float parLevel) { prvTriggerLevel = parLevel; Invalidate(); }
        public void pubEnableTriggerLevel(Boolean parEnable) { prvTriggerLevelEnabled = parEnable; Invalidate(); }
        /// <summary>
        /// Does not invalidate, since this flag changes nothing that is drawn.
        /// </summary>
        public void pubEnableChangeTriggerLevel(Boolean parEnable) { prvChangeTriggerLevelEnabled = parEnable; }
        public void pubEnableTriggerLevelText(Boolean parEnable) { prvTriggerLevelTextEnabled = parEnable; Invalidate(); }
        public void pubSetdBmLevel(float parLevel) { prvdBmLevel = parLevel; Invalidate(); }
        /// <summary>The level indicator left of the name is lit while this level is above 0.</summary>
        public void pubSetLevel(int parLevel) { prvLevel = parLevel; Invalidate(); }
        public void pubSetEnabledRecord(Boolean parEnable) { prvEnabledRecord = parEnable; Invalidate(); }
        public void pubSetVuLevelMin(float parLevel) { prvVuLevelMin = parLevel; Invalidate(); }
        public void pubSetVuLevelRange(float parRange) { prvVuLevelRange = parRange; Invalidate(); }
        public void pubSetGreenVuLevel(float parLevel) { prvGreenVuLevel = parLevel; Invalidate(); }
        public void pubSetYellowVuLevel(float parLevel) { prvYellowVuLevel = parLevel; Invalidate(); }
        public void pubSetVuLevelPrecision(String parFormat) { prvVuLevelPrecision = parFormat; Invalidate(); }
        public void pubSetLevelPostfix(String parPostfix) { prvLevelPostfix = parPostfix; Invalidate(); }
        public void pubSetBarType(Boolean parSolid) { prvSolidBar = parSolid; Invalidate(); }
        public void pubSetFirstBrushGrayCollor(Color parColor) { prvFirstBrushColor = parColor; Invalidate(); }
        public void pubSetSecondBrushGrayCollor(Color parColor) { prvSecondBrushColor = parColor; Invalidate(); }
        public void pubSetThirdBrushGrayCollor(Color parColor) { prvThirdBrushColor = parColor; Invalidate(); }
        public void pubSetTriggerPointyCollor(Color parColor) { prvTriggerPointyColor = parColor; Invalidate(); }
        public void pubSetLevelHangOnColor(Color parColor) { prvLevelHangOnColor = parColor; Invalidate(); }
        public void pubSetLevelHangOffColor(Color parColor) { prvLevelHangOffColor = parColor; Invalidate(); }
        public void pubSetCommonColor(Color parColor) { prvCommonColor = parColor; Invalidate(); }

        /// <summary>
        /// Recreates every item rather than updating it, so the checks always match prvLineMode by
        /// exact string comparison; a mode that is not in the list checks no item.
        /// </summary>
        private void prvRebuildModeMenu()
        {
            prvModeMenu.Items.Clear();
            foreach (String locMode in prvRecModes)
            {
                ToolStripMenuItem locItem = new ToolStripMenuItem(locMode);
                locItem.Checked = locMode == prvLineMode;
                // Each handler captures its own locItem, which is declared inside the loop, so
                // each item reports its own text. The setter runs before the event, so a handler
                // reading the meter already sees the new mode, and the menu has already been
                // rebuilt.
                locItem.Click += (s, e) =>
                {
                    pubSetLineMode(locItem.Text);
                    if (pubLineModeHandler != null)
                        pubLineModeHandler(prvLineNumber, locItem.Text);
                };
                prvModeMenu.Items.Add(locItem);
            }
        }

        private int prvHeadHeight { get { return Font.Height + 2; } }

        /// <summary>
        /// Computed again on each call from the current size and font. The text column on the right
        /// is a quarter of the width, at most 90. For example, a width of 400, a height of 40 and a
        /// font height of 13 give a column of 90, a top of 17 and a bar of (2, 17, 304, 14).
        /// Math.Max keeps width and height at least 1, so prvValueOf never divides by zero.
        /// </summary>
        private Rectangle prvBarRectangle()
        {
            int locTextWidth = Math.Min(90, ClientSize.Width / 4);
            int locTop = prvHeadHeight + 2;
            // Room below the bar for the marker's pointer.
            return new Rectangle(2, locTop, Math.Max(1, ClientSize.Width - 6 - locTextWidth), Math.Max(1, ClientSize.Height - locTop - 9));
        }

        /// <summary>
        /// A linear map clamped to the bar's edges: with min -60, range 60 and a bar at X 2 with
        /// width 304, -15 gives a part of 0.75 and x = 2 + 228 = 230, while -70 clamps to 2.
        /// </summary>
        private float prvXOf(float parValue, Rectangle parBar)
        {
            float locPart = prvVuLevelRange == 0 ? 0 : (parValue - prvVuLevelMin) / prvVuLevelRange;
            return parBar.X + parBar.Width * Math.Max(0, Math.Min(1, locPart));
        }

        /// <summary>
        /// The inverse of prvXOf, clamped to the range: x 230 on that bar gives 228 / 304 = 0.75,
        /// which is -15, and any x left of the bar gives prvVuLevelMin.
        /// </summary>
        private float prvValueOf(int parX, Rectangle parBar)
        {
            float locPart = Math.Max(0, Math.Min(1, (float)(parX - parBar.X) / parBar.Width));
            return prvVuLevelMin + locPart * prvVuLevelRange;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle locBar = prvBarRectangle();
            using (Brush locText = new SolidBrush(prvCommonColor))
            using (Pen locFrame = new Pen(prvCommonColor))
            {
                // The indicator is a circle a little smaller than a text line, so it fits the head
                // row.
                int locLed = Font.Height - 4;
                using (Brush locHang = new SolidBrush(prvLevel > 0 ? prvLevelHangOnColor : prvLevelHangOffColor))
                    g.FillEllipse(locHang, 2, 3, locLed, locLed);
                String locHead = prvLineName + "   " + prvLineMode + "   " + prvLinePath;
                g.DrawString(locHead, Font, locText, locLed + 4, 1);
                String locState = prvEnabledRecord ? "recording" : "not recording";
                SizeF locStateSize = g.MeasureString(locState, Font);
                // Right-aligned by measuring the text first, and red while recording.
                g.DrawString(locState, Font, prvEnabledRecord ? Brushes.Red : locText, ClientSize.Width - locStateSize.Width - 2, 1);

                // Zones: first colour below the green level, second up to the yellow level, third above.
                float locLevelX = prvXOf(prvdBmLevel, locBar);
                // Each limit is capped at the level's x, so the fill ends where the level ends.
                // The yellow limit is also kept at or after the green one, so the zones never
                // overlap even if the yellow level is set lower. On the bar above, a level of -3
                // (x 290.8) with green -20 (204.7) and yellow -6 (275.6) fills 2–204.7,
                // 204.7–275.6 and 275.6–290.8. At -30 (x 154) only the first zone is filled.
                float locGreenX = Math.Min(locLevelX, prvXOf(prvGreenVuLevel, locBar));
                float locYellowX = Math.Min(locLevelX, Math.Max(locGreenX, prvXOf(prvYellowVuLevel, locBar)));
                prvFillZone(g, prvFirstBrushColor, locBar, locBar.X, locGreenX);
                prvFillZone(g, prvSecondBrushColor, locBar, locGreenX, locYellowX);
                prvFillZone(g, prvThirdBrushColor, locBar, locYellowX, locLevelX);
                // The segmented look comes from 1 px lines in the back colour every 5 px over the
                // fill, leaving 4 px segments. The frame is drawn after these lines, so it stays
                // whole.
                if (!prvSolidBar)
                    using (Pen locGap = new Pen(BackColor, 1))
                        for (int x = locBar.X + 4; x < locLevelX; x += 5)
                            g.DrawLine(locGap, x, locBar.Top, x, locBar.Bottom);
                g.DrawRectangle(locFrame, locBar);

                String locLevelText = prvdBmLevel.ToString(prvVuLevelPrecision) + prvLevelPostfix;
                g.DrawString(locLevelText, Font, locText, locBar.Right + 4, locBar.Y + (locBar.Height - Font.Height) / 2);

                // The pointer is drawn from Bottom + 1 to Bottom + 8, inside the 9 px that
                // prvBarRectangle leaves below the bar.
                if (prvTriggerLevelEnabled)
                {
                    float locTx = prvXOf(prvTriggerLevel, locBar);
                    using (Pen locPen = new Pen(prvTriggerPointyColor, 2))
                        g.DrawLine(locPen, locTx, locBar.Top, locTx, locBar.Bottom);
                    using (Brush locPointy = new SolidBrush(prvTriggerPointyColor))
                        g.FillPolygon(locPointy, new PointF[] { new PointF(locTx, locBar.Bottom + 1),
                            new PointF(locTx - 4, locBar.Bottom + 8), new PointF(locTx + 4, locBar.Bottom + 8) });
                    // Drawn just right of the marker inside the bar, in the same format as the
                    // level text.
                    if (prvTriggerLevelTextEnabled)
                        g.DrawString(prvTriggerLevel.ToString(prvVuLevelPrecision) + prvLevelPostfix, Font, locText,
                            locTx + 3, locBar.Y + (locBar.Height - Font.Height) / 2);
                }
            }
        }

        /// <summary>
        /// An empty or reversed span draws nothing, which is how zones that the level never reaches
        /// are skipped.
        /// </summary>
        private void prvFillZone(Graphics g, Color parColor, Rectangle parBar, float parFrom, float parTo)
        {
            if (parTo > parFrom)
                using (Brush locBrush = new SolidBrush(parColor))
                    g.FillRectangle(locBrush, parFrom, parBar.Y, parTo - parFrom, parBar.Height);
        }

        /// <summary>
        /// A drag starts only on a left press within 5 px horizontally of the marker and between
        /// the bar's top and the pointer's tip at Bottom + 8. Any other press clears prvDragging,
        /// and a right-click opens the menu instead.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Rectangle locBar = prvBarRectangle();
            prvDragging = e.Button == MouseButtons.Left && prvTriggerLevelEnabled && prvChangeTriggerLevelEnabled &&
                Math.Abs(e.X - prvXOf(prvTriggerLevel, locBar)) <= 5 && e.Y >= locBar.Top && e.Y <= locBar.Bottom + 8;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves the marker live, clamped to the bar's range, but raises no event.
            if (prvDragging)
                pubSetTriggerLevel(prvValueOf(e.X, prvBarRectangle()));
        }

        /// <summary>The new trigger level is reported once, when the marker is let go.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!prvDragging)
                return;
            prvDragging = false;
            // The release position gives the final level. A press and release on the marker
            // without moving still raises the event, even if the level is unchanged.
            pubSetTriggerLevel(prvValueOf(e.X, prvBarRectangle()));
            if (pubTriggerLevelHandler != null)
                pubTriggerLevelHandler(prvLineNumber, prvTriggerLevel);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // A double-click anywhere on the control opens the editor over the head row, right of
            // the indicator, a third of the width wide but at least 60 px.
            prvNameBox.Bounds = new Rectangle(Font.Height, 0, Math.Max(60, ClientSize.Width / 3), prvHeadHeight);
            prvNameBox.Text = prvLineName;
            prvNameBox.Visible = true;
            prvNameBox.Focus();
            prvNameBox.SelectAll();
        }

        /// <summary>
        /// Escape only hides the box. Enter commits even an unchanged or empty name and then raises
        /// the event with the stored name.
        /// </summary>
        private void prvNameBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                prvNameBox.Visible = false;
            else if (e.KeyCode == Keys.Enter)
            {
                // Keeps Enter from going on to the text box as a key press.
                e.SuppressKeyPress = true;
                prvNameBox.Visible = false;
                pubSetLineName(prvNameBox.Text);
                if (pubLineNameHandler != null)
                    pubLineNameHandler(prvLineNumber, prvLineName);
            }
        }
    }
}
