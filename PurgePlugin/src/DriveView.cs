/*
 * Shows one drive as a WinForms panel: a size caption, a circle chart, a legend, an
 * auto-allocation checkbox, an Adjust button and a warning label, stacked from top to bottom.
 * Callers push numbers in through the DriveSize, FreeSpace, RecordingsUsage, AllocatedSpace and
 * MinFreeSpace properties. Each refreshing setter forwards its value to the chart and legend, then
 * recomputes the warning from all stored values through analyzeAllocSpace. DriveSize should be set
 * before FreeSpace and RecordingsUsage, because only those two setters recompute the other-files
 * figure. MinFreeSpace does not refresh the warning, so a refreshing setter must run after it.
 * User actions leave the panel only through the AdjustClick and AutoAllocChanged events.
 */
using System;
using System.Windows.Forms;
using VuMeterLibrary;
using System.Drawing;
using System.Diagnostics;

namespace PurgePlugin
{
    class DriveView : Panel
    {
        #region Controls and fields
        CircleChart chart;
        Legend legend;
        Label lblDriveSize;
        Label lblAllocWarning;
        Button btnAdjust;
        CheckBox chkAutoAlloc;
        /// <summary>
        /// These fields back the public properties. The ints start at 0, so analyzeAllocSpace
        /// reports Uninitialized until DriveSize is set above zero.
        /// </summary>
        string driveName;
        int driveSize;
        int freeSpace;
        int allocatedSpace;
        int recordingsUsage;
        int minFreeSpace;
        #endregion
        #region Events
        public delegate void AdjustClickHandler();
        /// <summary>
        /// Raised with no arguments when Adjust is clicked, so the subscriber must already know
        /// which drive the panel shows.
        /// </summary>
        public event AdjustClickHandler AdjustClick;
        public delegate void AutoAllocChangedHandler(bool value);
        /// <summary>
        /// Raised with the new checkbox state on every change of chkAutoAlloc, including a change
        /// made through the AutoAlloc setter while a handler is attached.
        /// </summary>
        public event AutoAllocChangedHandler AutoAllocChanged;
        #endregion
        private enum AllocAnalysisResult
        {
            TooMuch, TooLow, Optimal, NoRoom, Uninitialized
        }

        /// <summary>
        /// Maps the analysis result to warning text, and Optimal clears the text. The method runs
        /// at the end of each refreshing setter, so the label follows the latest values.
        /// </summary>
        void UpdateWarningLabel()
        {
            switch (analyzeAllocSpace())
            {
                case AllocAnalysisResult.TooMuch:
                    lblAllocWarning.Text = "Warning: allocated space is too high, please reduce it or press adjust button to do it automatically..."; break;
                case AllocAnalysisResult.TooLow:
                    lblAllocWarning.Text = "Warning: allocated space is too low, please increase it or press adjust button to do it automatically..."; break;
                case AllocAnalysisResult.NoRoom:
                    lblAllocWarning.Text = "Warning: there is not enough space on disk, please adjust MinDiskFreeSpace or free the disk..."; break;
                case AllocAnalysisResult.Optimal:
                    lblAllocWarning.Text = ""; break;
                case AllocAnalysisResult.Uninitialized:
                    lblAllocWarning.Text = "Plugin hasn't yet received enough data from PurgeServer..."; break;
            }
        }

        /// <summary>
        /// Example: DriveName "C:" and DriveSize 100000 give "[C:] 100000 Mb".
        /// </summary>
        void UpdateDiskSizeLabel()
        {
            lblDriveSize.Text = "[" + driveName + "] " + driveSize + " Mb";
        }

        /// <summary>
        /// Compares the allocation with the room recordings could occupy: current recording usage
        /// plus free space, minus the space that must stay free. The result is Optimal when the
        /// ratio lies between 0.5 and 1 inclusive. Example: 4000 used + 6000 free − 1000 reserved
        /// gives 9000 of room. Allocating 6000 gives 0.67 (Optimal), 10000 gives 1.11 (TooMuch) and
        /// 3000 gives 0.33 (TooLow).
        /// </summary>
        AllocAnalysisResult analyzeAllocSpace()
        {
            // if this function is called before we receive data from the server 
            if (FreeSpace < 0 || MinFreeSpace < 0 || RecordingsUsage < 0 || AllocatedSpace < 0 || DriveSize <= 0)
            {
                // Logs every value so a premature call can be traced. The label then shows the
                // waiting message instead of a ratio result.
                Trace.WriteLine("(PurgePlugin) Some values seem to be uninitialized: "
                    + "FreeSpace=" + FreeSpace + ", "
                    + "MinFreeSpace=" + MinFreeSpace + ", "
                    + "RecordingsUsage=" + RecordingsUsage + ", "
                    + "AllocatedSpace=" + AllocatedSpace + ", "
                    + "DriveSize=" + DriveSize);
                return AllocAnalysisResult.Uninitialized;
            }

            int maxallocableroom = RecordingsUsage + FreeSpace - MinFreeSpace;
            // Zero room would make the division below infinite or NaN, so it is reported as NoRoom
            // first.
            if (maxallocableroom == 0)
                return AllocAnalysisResult.NoRoom;
            float ratio = (float)AllocatedSpace / (float)maxallocableroom;
            // A negative room (the reserve exceeds recordings plus free space) with a positive
            // allocation gives a negative ratio, which is also reported as NoRoom.
            if (ratio < 0)
                return AllocAnalysisResult.NoRoom;
            else if (ratio > 1)
                return AllocAnalysisResult.TooMuch;
            else if (ratio < 0.5)
                return AllocAnalysisResult.TooLow;
            else
                return AllocAnalysisResult.Optimal;
        }

        public DriveView()
        {
            // AutoSize lets the panel grow to enclose the stacked child controls created by
            // InitControls.
            AutoSize = true;
            InitControls();
        }

        public int MinFreeSpace
        {
            get { return minFreeSpace; }
            set { minFreeSpace = value; }
        }
        public string DriveName
        {
            get { return driveName; }
            set
            {
                driveName = value;
                UpdateDiskSizeLabel();
            }
        }
        public bool AutoAlloc
        {
            // Reads and writes the checkbox directly. Setting a different value raises
            // CheckedChanged, which toggles the Adjust button and the warning and fires
            // AutoAllocChanged.
            get { return chkAutoAlloc.Checked; }
            set
            {
                chkAutoAlloc.Checked = value;
            }
        }
        public int DriveSize
        {
            get
            {
                return driveSize;
            }
            set
            {
                driveSize = value;
                chart.pubDiskSpace(driveSize);
                UpdateDiskSizeLabel();
                UpdateWarningLabel();
            }
        }
        public int FreeSpace
        {
            get
            {
                return freeSpace;
            }
            set
            {
                freeSpace = value;
                chart.pubFreeSpace(freeSpace);
                legend.FreeSpace = freeSpace;
                UpdateOtherFilesUsage();
                UpdateWarningLabel();
            }
        }
        public int AllocatedSpace
        {
            get { return allocatedSpace; }
            set
            {
                allocatedSpace = value;
                chart.pubAllocatedSpace(allocatedSpace);
                legend.AllocatedSpace = allocatedSpace;
                UpdateWarningLabel();
            }
        }
        public int RecordingsUsage
        {
            get { return recordingsUsage; }
            set
            {
                recordingsUsage = value;
                chart.pubRecordsSpace(recordingsUsage);
                legend.RecordingsUsage = recordingsUsage;
                UpdateOtherFilesUsage();
                UpdateWarningLabel();
            }
        }
        /// <summary>
        /// Derives the space taken by everything except recordings. Example: 100000 total − 60000
        /// free − 30000 recordings = 10000 for other files.
        /// </summary>
        void UpdateOtherFilesUsage()
        {
            int otherfilesusage = DriveSize - FreeSpace - RecordingsUsage;
            chart.pubOtherFilesSpace(otherfilesusage);
            legend.OtherFilesUsage = otherfilesusage;
        }
        #region Creating and initializing controls methods

        /// <summary>
        /// Returns a label sized to its text. The one-argument overload starts the label empty.
        /// </summary>
        Label CreateLabel(Point location, string text)
        {
            return new Label()
            {
                AutoSize = true,
                Location = location,
                Visible = true,
                Text = text
            };
        }
        Label CreateLabel(Point location)
        {
            return CreateLabel(location, "");
        }

        /// <summary>
        /// Lays the children out from top to bottom at x = 0, advancing y by each control's height
        /// plus a 5 or 10 pixel gap. The panel's AutoSize height follows this stack.
        /// </summary>
        void InitControls()
        {
            int y = 0;

            //driveLabel
            this.Controls.Add(lblDriveSize = CreateLabel(new Point(58, 39)));
            // Overrides the location passed to CreateLabel. The fixed 200 px width with centred
            // text lines the caption up over the 200 px chart.
            lblDriveSize.Location = new Point(0, y);
            lblDriveSize.AutoSize = false;
            lblDriveSize.Size = new Size(200, 22);
            lblDriveSize.TextAlign = ContentAlignment.TopCenter;
            // Placeholder caption, overwritten by the DriveName and DriveSize setters.
            lblDriveSize.Text = "[C:] 100000 Mb";
            y += lblDriveSize.Height + 5;

            //chart
            chart = new CircleChart();
            chart.Size = new Size(200, 200);
            chart.Location = new Point(0, y);
            Controls.Add(chart);
            y += chart.Height + 10;

            //legend
            Controls.Add(legend = new Legend());
            legend.Location = new Point(0, y);
            y += legend.Height + 10;

            //chkAutoAlloc
            chkAutoAlloc = new CheckBox();
            chkAutoAlloc.Location = new Point(0, y);
            chkAutoAlloc.Text = "Reserve 1/10 on each drive";
            chkAutoAlloc.AutoSize = true;
            chkAutoAlloc.CheckedChanged += new EventHandler(chkAutoAlloc_CheckedChanged);
            Controls.Add(chkAutoAlloc);

            y += chkAutoAlloc.Height + 10;

            //adjustButton
            btnAdjust = new Button();
            btnAdjust.Text = "Adjust";
            btnAdjust.Location = new Point(0, y);
            btnAdjust.Click += new EventHandler(btnAdjust_Click);
            Controls.Add(btnAdjust);

            y += btnAdjust.Height + 5;

            // label with warning
            Controls.Add(lblAllocWarning = CreateLabel(new Point(0, y), "Warning: alocated space is too high, please reduce it or press \"Adjust\" button to do it automatically..."));
            lblAllocWarning.ForeColor = System.Drawing.Color.FromArgb(255, 50, 0);
            // With AutoSize on, the 230 px width limit makes long warnings wrap onto more lines
            // and grow downward instead of widening the panel.
            lblAllocWarning.MaximumSize = new Size(230, 1000);
        }

        void chkAutoAlloc_CheckedChanged(object sender, EventArgs e)
        {
            // The Adjust button and the warning are shown only while the box is unchecked.
            btnAdjust.Visible = lblAllocWarning.Visible = !(chkAutoAlloc.Checked);
            if (AutoAllocChanged != null)
                AutoAllocChanged(chkAutoAlloc.Checked);
        }

        /// <summary>
        /// Forwards the click without any drive identity; the subscriber supplies that.
        /// </summary>
        void btnAdjust_Click(object sender, EventArgs e)
        {
            if (AdjustClick != null)
                AdjustClick();
        }



        #endregion
    }
}
