using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VuMeterLibrary
{
    /// <summary>
    /// A drive as a pie of recordings, other files and free space (clockwise from the top), with
    /// the space allocated to recordings marked as a hatched ring around the pie. All values in Mb.
    /// </summary>
    public class CircleChart : Control
    {
        private int prvTotal;
        private int prvOtherFiles;
        private int prvFree;
        private int prvRecordings;
        private int prvAllocated;
        // The same colours as the purge view's legend.
        private Color prvRecordingsColor = Color.FromArgb(0x00, 0x82, 0x00);
        private Color prvOtherFilesColor = Color.FromArgb(0xA0, 0xA0, 0xA0);
        private Color prvFreeColor = Color.FromArgb(0x6E, 0x6E, 0x6E);

        public CircleChart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public void pubDiskParams(int parTotal, int parOtherFiles, int parFree, int parRecordings, int parAllocated)
        {
            prvTotal = parTotal;
            prvOtherFiles = parOtherFiles;
            prvFree = parFree;
            prvRecordings = parRecordings;
            prvAllocated = parAllocated;
            Invalidate();
        }

        /// <summary>
        /// Degrees of the full circle that parValue takes of the total; negative readings count
        /// as nothing and the angle never exceeds the whole circle.
        /// </summary>
        private float prvSweep(int parValue)
        {
            if (prvTotal <= 0 || parValue <= 0)
                return 0;
            return Math.Min(360f, 360f * parValue / prvTotal);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            const int locRing = 8;
            int locSide = Math.Min(ClientSize.Width, ClientSize.Height) - 2 * locRing - 2;
            if (locSide <= 0)
                return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle locPie = new Rectangle((ClientSize.Width - locSide) / 2, (ClientSize.Height - locSide) / 2, locSide, locSide);

            float locStart = -90;
            int[] locValues = { prvRecordings, prvOtherFiles, prvFree };
            Color[] locColors = { prvRecordingsColor, prvOtherFilesColor, prvFreeColor };
            for (int i = 0; i < locValues.Length; i++)
            {
                float locSweep = prvSweep(locValues[i]);
                using (Brush locBrush = new SolidBrush(locColors[i]))
                    g.FillPie(locBrush, locPie, locStart, locSweep);
                locStart += locSweep;
            }
            g.DrawEllipse(Pens.Black, locPie);

            float locAllocSweep = prvSweep(prvAllocated);
            if (locAllocSweep > 0)
            {
                Rectangle locArc = locPie;
                locArc.Inflate(locRing / 2 + 1, locRing / 2 + 1);
                using (HatchBrush locHatch = new HatchBrush(HatchStyle.WideUpwardDiagonal, prvRecordingsColor, Color.White))
                using (Pen locPen = new Pen(locHatch, locRing))
                    g.DrawArc(locPen, locArc, -90, locAllocSweep);
                // A radius at the end of the allocation shows where it ends inside the pie.
                double locEnd = (locAllocSweep - 90) * Math.PI / 180;
                float locCx = locPie.X + locSide / 2f;
                float locCy = locPie.Y + locSide / 2f;
                float locR = locSide / 2f + locRing;
                g.DrawLine(Pens.Black, locCx, locCy, locCx + (float)(locR * Math.Cos(locEnd)), locCy + (float)(locR * Math.Sin(locEnd)));
            }
        }
    }
}
