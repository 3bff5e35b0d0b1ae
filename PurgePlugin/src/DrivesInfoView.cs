/*
 * Lays out one DriveView per drive reported by IPurgeControl and connects each panel's events to
 * the configuration. Each rebuild reads drive names, sizes, usage, reserve and allocation from
 * purgeInfo. DrivePurged later pushes updated usage into the matching panel by index. Pressing
 * Adjust on a drive rescales the MaxMegaBytes setting of every line whose storage path lies on
 * that drive and writes all the changes in one call. The auto-allocation checkbox reads and writes
 * a single system setting through loggerConfig.
 */
using System;
using System.Windows.Forms;
using PurgePluginTypes;
using VuMeterLibrary;
using ConfigPluginTypes;
using System.Collections;
using System.Diagnostics;

namespace PurgePlugin
{
    class DrivesInfoView : FlowLayoutPanel
    {
        ILoggerConfig loggerConfig;
        IPurgeControl purgeInfo;
        DriveView[] driveviews;
        public DrivesInfoView(ILoggerConfig loggerconfig, IPurgeControl purgeinfo)
        {
            // Drive panels flow left to right and wrap, filling the parent with a 10 px margin.
            FlowDirection = FlowDirection.LeftToRight;
            Dock = DockStyle.Fill;
            Padding = new Padding(10);
            purgeInfo = purgeinfo;
            loggerConfig = loggerconfig;
            RebuildView();
        }

        /// <summary>
        /// Throws away (disposes) and rebuilds every drive panel, so any state kept only in the old
        /// DriveView objects is lost.
        /// </summary>
        void RebuildView()
        {
            // Controls.Clear only detaches the old panels, so they are disposed explicitly
            // afterwards.
            Controls.Clear();
            if (driveviews != null)
                foreach (DriveView old in driveviews)
                    old.Dispose();
            int numdrivers = purgeInfo.pubGetPurgeDrivesNumber();
            Trace.WriteLine("(PurgePlugin) Number of drives: " + numdrivers.ToString());
            driveviews = new DriveView[numdrivers];
            for (int drivenumber = 0; drivenumber < numdrivers; drivenumber++)
            {
                string drivename = purgeInfo.pubGetGetPurgeDriveName(drivenumber);
                int drivesize = purgeInfo.pubGetPurgeDriveSize(drivenumber);
                int freespace = purgeInfo.pubGetPurgeDriveFreeSpace(drivenumber);
                int recordsuse = purgeInfo.pubGetPurgeDriveUsedSpace(drivenumber);
                int allocspace = purgeInfo.pubGetAllocSpace(drivenumber);

                DriveView view = driveviews[drivenumber] = new DriveView();
                // The order matters. DriveSize is set before FreeSpace and RecordingsUsage so the
                // other-files figure uses the real size. AllocatedSpace comes after MinFreeSpace
                // so its setter computes the final warning with every value in place.
                view.DriveName = drivename;
                view.DriveSize = drivesize;
                view.FreeSpace = freespace;
                view.RecordingsUsage = recordsuse;
                view.MinFreeSpace = purgeInfo.pubGetMinDriveFreeSpace(drivenumber);
                view.AllocatedSpace = allocspace;
                // The event handlers are attached only after this line, so setting the initial
                // checkbox state raises no AutoAllocChanged and writes nothing back to the
                // configuration.
                view.AutoAlloc = getAutoAlloc(drivenumber);
                // All iterations share one for-loop variable, so each handler captures this
                // per-iteration copy. Without it, every panel would report the value the loop
                // ended on.
                int drive = drivenumber;
                view.AdjustClick += delegate { driveviews_AdjustClick(drive); };
                view.AutoAllocChanged += delegate(bool value) { driveviews_AutoAllocChanged(drive, value); };
                Controls.Add(view);
            }
        }
        public void UpdateConfig()
        {
            Trace.WriteLine("(PurgePlugin) Updating DrivesInfoView");
            RebuildView();
        }
        /// <summary>
        /// Linear search with case-sensitive equality; returns the first match, or null when no
        /// panel has that name.
        /// </summary>
        public DriveView FindDriveViewByName(string name)
        {
            foreach (DriveView v in driveviews)
                if (v.DriveName == name)
                    return v;
            return null;
        }
        /// <summary>
        /// channel is a drive index into driveviews. Indexes outside the array are logged and
        /// ignored.
        /// </summary>
        public void DrivePurged(int channel, int rec_usage, int freespace)
        {
            if (channel < 0 || channel >= driveviews.Length)
            {
                Trace.WriteLine("(PurgePlugin) Can't process DrivePurged event, drivenumber=" + channel + " is out of range");
                return;
            }
            DriveView drive = driveviews[channel];
            // Each setter refreshes the chart, legend, other-files figure and warning, so the
            // panel reflects both numbers after the second call.
            drive.FreeSpace = freespace;
            drive.RecordingsUsage = rec_usage;
        }
        /// <summary>
        /// Resolves a line to a folder in two steps. It fetches the name of the storage-path
        /// setting the line uses, then scans storage-path entries 0 to 99 and returns the path of
        /// the entry with that name. It returns an empty string if none of the 100 entries matches.
        /// </summary>
        string getLineStoragePath(int lineindex)
        {
            string strFindPath = purgeInfo.pubGetLineStoragePathSettingName(0, lineindex);
            //gets name of the storage path setting used by the line

            //search through storage paths to find the one
            //used by required line
            for (int i = 0; i < 100; i++) // 100 is just a limitation, loop breaks earlier
            {
                Trace.WriteLine("(PurgePlugin) trying to retrieve storage path " + i);
                // get name of the storage path
                string strname = purgeInfo.pubGetStoragePathSettingName(i);

                // get path itself
                string path = purgeInfo.pubGetStoragePath(i);
                Trace.WriteLine("(PurgePlugin) " + strname + " = " + path + " : " + strFindPath);

                if (strname == strFindPath)
                {
                    return path;
                }
            }

            return "";
        }

        /// <summary>
        /// Prefix test after trimming, ignoring case, so a path "d:\rec" belongs to a drive named
        /// "D:".
        /// </summary>
        bool lineBelongsToDrive(int lineindex, int driveindex)
        {
            string path = getLineStoragePath(lineindex);
            return path.Trim().StartsWith(purgeInfo.pubGetGetPurgeDriveName(driveindex), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Reads current figures from purgeInfo rather than from the panel, then scales every line
        /// on this drive by the same factor. Example: 4000 used + 6000 free − 1000 reserved gives
        /// 9000 allocatable. With 12000 allocated the multiplier is 0.75, so a line allocated 4000
        /// gets (int)(0.81 × 0.75 × 4000) = 2430.
        /// </summary>
        void driveviews_AdjustClick(int index)
        {
            //----------------------------------------------------------------
            // LINES USAGE
            int nlines = purgeInfo.pubGetPurgeLinesNumber();
            int drive_rec_usage = purgeInfo.pubGetPurgeDriveUsedSpace(index);
            int drive_free = purgeInfo.pubGetPurgeDriveFreeSpace(index);
            int drive_min_free = purgeInfo.pubGetMinDriveFreeSpace(index);
            int drive_alloc = purgeInfo.pubGetAllocSpace(index);
            Trace.WriteLine("(PurgePlugin) " + index + " rec=" + drive_rec_usage + " free=" + drive_free + " min=" + drive_min_free + " alloc=" + drive_alloc);

            int drive_max_allocatable = (drive_rec_usage + drive_free - drive_min_free);
            // With nothing allocated there is nothing to scale, and the division below would give
            // infinity or NaN.
            if (drive_alloc <= 0)
                return;
            float multiplier = ((float)drive_max_allocatable/(float)drive_alloc);

            ArrayList changes = new ArrayList();
            for (int i = 0; i < nlines; i++)    // for each line
            {
                Trace.WriteLine("(PurgePlugin) " + i + " " + purgeInfo.pubGetLineStoragePathSettingName(0, i));
                if (lineBelongsToDrive(i, index))
                {
                    Trace.WriteLine("(PurgePlugin) include this line");
                    Parameter_Value1 para1 = new Parameter_Value1();
                    // Line index 0 maps to section "Line01", the same two-digit form LinesInfoView
                    // uses.
                    para1.pubSectionName = "Line" + (i + 1).ToString("D2");
                    para1.pubParameterName = "MaxMegaBytes";
                    int newsize = (int)(0.81 * multiplier * purgeInfo.pubGetLineAllocSpace(0, i));
                    // Truncation can reach zero for small lines, so the size is kept at no less
                    // than 1.
                    if (newsize <= 0)
                        newsize = 1;
                    para1.pubParameterValue = newsize.ToString();
                    changes.Add(para1);
                }
            }
            // All line changes go to the configuration in one call; lines on other drives are left
            // untouched.
            loggerConfig.SetParameterValues1(changes);
        }
        void driveviews_AutoAllocChanged(int index, bool value)
        {
            setAutoAlloc(index, value);
        }
        /// <summary>
        /// Reads one system-wide setting, so every drive panel gets the same state. Only "yes", in
        /// any letter case, counts as true; a missing value counts as false.
        /// </summary>
        bool getAutoAlloc(int drive)
        {
            string autoalloc = loggerConfig.GetParameterValue("system", "UseRelativeMinFreeSpace");
            return (autoalloc != null && autoalloc.ToLower() == "yes");
        }
        /// <summary>
        /// Writes the same shared setting as "yes" or "no", so toggling one drive's checkbox
        /// changes the stored value for all drives.
        /// </summary>
        void setAutoAlloc(int drive, bool value)
        {
            loggerConfig.SetParameterValue("system", "UseRelativeMinFreeSpace", value ? "yes" : "no");
        }
    }
}
