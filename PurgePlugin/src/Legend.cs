/*
 * Shows a four-row colour key beneath each drive chart, with one swatch panel and one caption per
 * quantity. InitControls creates the rows once. After that, the write-only properties only rewrite
 * caption text, and every value is shown in Mb.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PurgePlugin
{
    class Legend: Panel
    {
        #region controls

        Label prvAllocLabel;
        Panel prvAllocPanel;

        Label prvActRecUsgLabel;
        Panel prvActRecUsgPanel;

        Label prvOtherFilesUsgLabel;
        Panel prvOtherFilesUsgPanel;

        Label prvFreeSpaceLabel;
        Panel prvFreeSpacePanel;

        #endregion

        public Legend()
        {
            // Starts small and turns on AutoSize only after the children exist, so the panel grows
            // to enclose the rows.
            Size = new Size(10, 10);
            InitControls();
            AutoSize = true;
        }

        public int AllocatedSpace
        {
            set { prvAllocLabel.Text = "Allocated recording space (" + value + " Mb)"; }
        }

        public int OtherFilesUsage
        {
            set { prvOtherFilesUsgLabel.Text = "Other files on the drive (" + value + " Mb)"; }
        }

        public int FreeSpace
        {
            set { prvFreeSpaceLabel.Text = "Free space on the drive (" + value + " Mb)";}
        }

        public int RecordingsUsage
        {
            set { prvActRecUsgLabel.Text = "Actual recording usage (" + value + " Mb)"; }
        }

        Label CreateLabel(Point location) 
        {
            return new Label()
            {
                AutoSize = true,
                Location = location,
                Visible = true
            };
        }

        /// <summary>
        /// Each swatch is 40 × 15 with a sunken border and shows the given image on the given back
        /// colour.
        /// </summary>
        Panel CreatePanel(Point location, Image background, Color backColor)
        {
            return new Panel()
            {
                BackgroundImage = background,
                BorderStyle = BorderStyle.Fixed3D,
                Location = location,
                Size = new Size(40, 15),
                BackColor = backColor,
                Visible = true
            };
        }

        void InitControls()
        {

            // Rows are 20 px apart. Swatches sit at x = 0 and captions at x = 45, just right of
            // the 40 px swatches.
            int y = 0;
            int yincrement = 20;

            this.Controls.Add(prvAllocLabel = CreateLabel(new Point(45, 0)));
            this.Controls.Add(prvAllocPanel = CreatePanel(new Point(0, 0), Resource1.allocated_, Color.FromArgb(0, 130, 0)));
            y += yincrement;

            this.Controls.Add(prvActRecUsgLabel = CreateLabel(new Point(45, y)));
            this.Controls.Add(prvActRecUsgPanel = CreatePanel(new Point(0, y), Resource1.records_, Color.FromArgb(0, 130, 0)));
            y += yincrement;

            this.Controls.Add(prvOtherFilesUsgLabel = CreateLabel(new Point(45, y)));
            this.Controls.Add(prvOtherFilesUsgPanel = CreatePanel(new Point(0, y), Resource1.other_, Color.FromArgb(160, 160, 160)));
            y += yincrement;

            this.Controls.Add(prvFreeSpaceLabel = CreateLabel(new Point(45, y)));
            this.Controls.Add(prvFreeSpacePanel = CreatePanel(new Point(0, y), Resource1.free_, Color.FromArgb(110, 110, 110)));

            // Placeholder captions, replaced when DriveView pushes real figures through these
            // setters.
            AllocatedSpace = 10000000;
            OtherFilesUsage = 0;
            FreeSpace = 0;
            RecordingsUsage = 0;




        }

    }
}
