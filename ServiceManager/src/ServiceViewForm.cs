/*
 * Shows a fixed set of Windows services in a two-column grid and lets the user start or stop one
 * service or all of them, with an optional forced kill for service processes that do not stop in
 * time. The constructor builds the controls and then loads each service into both the grid and a
 * list of ServiceDescription entries, kept in the same order. The click handlers find entries by
 * the name shown in the grid's first column. Each handler refreshes the controllers and copies
 * their status text back into the grid, and the stop handlers disable all buttons while they wait.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Diagnostics;

namespace ServiceManager
{
    public class ServiceViewForm : Form
    {
        /// <summary>
        /// Pairs a controller with a two-element string array: index 0 holds the friendly name
        /// shown in the grid and index 1 the status text. The same array is passed to the grid as
        /// row values, so its order must match the grid's columns.
        /// </summary>
        public class ServiceDescription
        {
            public ServiceController pubServicesController;
            public String[] pubServiceNameState = new String[2];
        }
        /// <summary>
        /// Holds ServiceDescription entries for the services that loaded, in the order their rows
        /// were added, and is rebuilt by prvFillGrid.
        /// </summary>
        private ArrayList prvServiceDescriptions;
 
        private DataGridView prvServiceDataGridView;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;

        private Button prvStart;
        private Button prvStop;
        private Button prvStartAll;
        private Button prvStopAll;
        private Button prvUpdate;
        private CheckBox prvInterrupt;
        private ProgressBar prvInterruptPB;

        /// <summary>
        /// Service names passed to ServiceController; each index pairs with the friendly name at
        /// the same index in prvServicesNames, so the two arrays must keep the same length and
        /// order.
        /// </summary>
        private string[] prvServices = { "BelleVelWinService", "WellavexEventWinService", "BraneNo", "TorraNix" };
        /// <summary>
        /// Friendly names shown in the grid, which prvFindController and prvUpdateServiceStates use
        /// as lookup keys, so they must be unique.
        /// </summary>
        private string[] prvServicesNames = { "WELLAVEX Config Service", "WELLAVEX Event Service", "WELLAVEX Logger Service", "WELLAVEX Purge Service" };

        private IContainer components = null;
        
        /// <summary>
        /// Reading Status throws when a service name is not installed on the machine. The catch
        /// then skips that service, so it gets neither an entry nor a row, and the remaining
        /// services still load.
        /// </summary>
        private void prvFillGrid()
        {
            prvServiceDescriptions = new ArrayList();

            for (int i = 0; i < prvServices.Length; i++)
                try
                {
                    ServiceController lvServicesController = new ServiceController(prvServices[i]);
                    String lvStatusString = lvServicesController.Status.ToString();
                    ServiceDescription lvServiceDescription = new ServiceDescription();
                    lvServiceDescription.pubServicesController = lvServicesController;
                    lvServiceDescription.pubServiceNameState[0] = prvServicesNames[i];
                    lvServiceDescription.pubServiceNameState[1] = lvStatusString;

                    prvServiceDescriptions.Add(lvServiceDescription);
                    // The string array is passed as the row's object values, giving one cell per
                    // column: the name first, then the status.
                    prvServiceDataGridView.Rows.Add(lvServiceDescription.pubServiceNameState);
                }
                catch (Exception) { }
        }

        /// <summary>
        /// Searches the list in order by friendly name. If no entry matches, the loop ends on the
        /// last entry and returns it; null comes back only when the list is empty.
        /// </summary>
        private ServiceDescription prvFindController(String parServiceName)
        {
            ServiceDescription lvServiceDescription = null;

            for (int i = 0; i < prvServiceDescriptions.Count; i++)
            {
                lvServiceDescription = (ServiceDescription)prvServiceDescriptions[i];
                if (lvServiceDescription.pubServiceNameState[0] == parServiceName)
                    break;
            }

            return lvServiceDescription;
        }

        /// <summary>
        /// Reads each controller's cached Status, so callers refresh the controllers first through
        /// prvUpdateServiceStates; with no entries it returns true.
        /// </summary>
        private bool prvWasAllServicesStopped()
        {
            for ( int i = 0; i < prvServiceDescriptions.Count; i++ )
            {
                ServiceDescription lvServiceDescription = (ServiceDescription)prvServiceDescriptions[i];

                if (lvServiceDescription.pubServicesController.Status != ServiceControllerStatus.Stopped)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Calls Refresh on each controller so that Status is queried again, and stores the new
        /// text in the entry. It then finds the grid row whose first cell equals the entry's
        /// friendly name and overwrites that row's status cell. An entry with no matching row
        /// updates only its array.
        /// </summary>
        private void prvUpdateServiceStates()
        {
            for ( int i = 0; i < prvServiceDescriptions.Count; i++ )
            {
                ServiceDescription lvServiceDescription = (ServiceDescription)prvServiceDescriptions[i];

                lvServiceDescription.pubServicesController.Refresh();
                lvServiceDescription.pubServiceNameState[1] = lvServiceDescription.pubServicesController.Status.ToString();

                for (int j = 0; j < prvServiceDataGridView.Rows.Count; j++)
                    if (prvServiceDataGridView.Rows[j].Cells[0].Value.ToString() == lvServiceDescription.pubServiceNameState[0])
                    {
                        prvServiceDataGridView.Rows[j].Cells[1].Value = lvServiceDescription.pubServiceNameState[1];
                        break;
                    }
            }
        }

        /// <summary>
        /// The grid must exist before prvFillGrid adds rows to it, hence this order.
        /// </summary>
        public ServiceViewForm()
        {
            InitializeComponent();            
            prvFillGrid();
        }

        private void prvStart_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows, for example when every service failed
            // to load, and then there is nothing to start.
            if (prvServiceDataGridView.CurrentRow == null)
                return;
            ServiceDescription lvServiceDescription = prvFindController(prvServiceDataGridView.CurrentRow.Cells[0].Value.ToString());
            ServiceController lvServices = lvServiceDescription.pubServicesController;
            try
            {
                lvServices.Start();
            }
            catch (Exception)
            {
            }
            // Gives the service one second to change state before Refresh reads it. A Start that
            // threw still reaches this point, and the cell then shows the unchanged status.
            System.Threading.Thread.Sleep(1000);
            lvServices.Refresh();
            lvServiceDescription.pubServiceNameState[1] = lvServices.Status.ToString();
            prvServiceDataGridView.CurrentRow.Cells[1].Value = lvServiceDescription.pubServiceNameState[1];
        }

        private void prvStop_Click(object sender, EventArgs e)
        {
            if (prvServiceDataGridView.CurrentRow == null)
                return;
            // The buttons stay disabled through the wait below and are enabled again at the end of
            // the handler.
            prvDisableAllButtons();

            ServiceDescription lvServiceDescription = prvFindController(prvServiceDataGridView.CurrentRow.Cells[0].Value.ToString());
            ServiceController lvServices = lvServiceDescription.pubServicesController;
            try
            {
                lvServices.Stop();
            }
            catch (Exception)
            {
            }
            System.Threading.Thread.Sleep(1000);
            lvServices.Refresh();
            lvServiceDescription.pubServiceNameState[1] = lvServices.Status.ToString();
            prvServiceDataGridView.CurrentRow.Cells[1].Value = lvServiceDescription.pubServiceNameState[1];

            if (prvInterrupt.Checked)
            {
                // The progress bar also serves as the timeout: it gains 2 points every 200 ms from
                // 0 to 100, which is 50 steps or about 10 seconds. The loop ends early once this
                // service reports Stopped.
                while (prvInterruptPB.Value < 100)
                {
                    System.Threading.Thread.Sleep(200);
                    prvInterruptPB.Value += 2;
                    prvUpdateServiceStates();
                    if (lvServices.Status == ServiceControllerStatus.Stopped)
                        break;
                }
                if ( lvServices.Status != ServiceControllerStatus.Stopped )
                {
                    // The service is still running after the timeout, so its process is killed and
                    // the grid refreshed.
                    prvKillSerivice(lvServiceDescription);
                    prvUpdateServiceStates();
                }
                // Polls until the service reports Stopped, for about 10 seconds at most, so a kill
                // that fails or finds no process still ends the click.
                for (int lvWait = 0; lvWait < 50; lvWait++)
                {
                    System.Threading.Thread.Sleep(200);
                    prvUpdateServiceStates();
                    if (lvServices.Status == ServiceControllerStatus.Stopped)
                        break;
                }
                // Reset so that the next forced stop starts its 10-second count from zero.
                prvInterruptPB.Value = 0;
            }
            else
            {
                // Without the forced option, the handler waits one second and shows whatever state
                // the services reached, which may still be StopPending.
                System.Threading.Thread.Sleep(1000);
                prvUpdateServiceStates();
            }

            prvEnableAllButtons();
        }

        /// <summary>
        /// A failed Start, for example on a service that is already running, is swallowed for that
        /// service so the rest are still tried. One shared one-second wait comes before the
        /// refresh.
        /// </summary>
        private void prvStartAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < prvServiceDescriptions.Count; i++)
            {
                ServiceDescription lvServiceDescription = (ServiceDescription)prvServiceDescriptions[i];
                
                try
                {
                    lvServiceDescription.pubServicesController.Start();
                }
                catch (Exception)
                {
               }
            }

            System.Threading.Thread.Sleep(1000);
            prvUpdateServiceStates();
        }

        private void prvDisableAllButtons()
        {
            prvStart.Enabled = false;
            prvStop.Enabled = false;
            prvStartAll.Enabled = false;
            prvStopAll.Enabled = false;
            prvUpdate.Enabled = false;
        }

        private void prvEnableAllButtons()
        {
            prvStart.Enabled = true;
            prvStop.Enabled = true;
            prvStartAll.Enabled = true;
            prvStopAll.Enabled = true;
            prvUpdate.Enabled = true;
        }

        /// <summary>
        /// Sends a stop request to every service first, so one shared wait then covers them all
        /// instead of waiting service by service.
        /// </summary>
        private void prvStopAll_Click(object sender, EventArgs e)
        {
            prvDisableAllButtons();

            for (int i = 0; i < prvServiceDescriptions.Count; i++)
            {
                ServiceDescription lvServiceDescription = (ServiceDescription)prvServiceDescriptions[i];
                
                try
                {
                    lvServiceDescription.pubServicesController.Stop();
                }
                catch (Exception)
                {
                }
            }

            if (prvInterrupt.Checked)
            {
                while (prvInterruptPB.Value < 100)
                {
                    System.Threading.Thread.Sleep(200);
                    prvInterruptPB.Value += 2;
                    prvUpdateServiceStates();
                    // prvUpdateServiceStates refreshes the states first because
                    // prvWasAllServicesStopped reads cached status.
                    if (prvWasAllServicesStopped())
                        break;
                }
                if (!prvWasAllServicesStopped())
                {
                    // Only services not yet Stopped are killed; each check uses the status
                    // refreshed just above.
                    for (int i = 0; i < prvServiceDescriptions.Count; i++)
                    {
                        ServiceDescription lvServiceDescription = (ServiceDescription)prvServiceDescriptions[i];
                        
                        if ( lvServiceDescription.pubServicesController.Status != ServiceControllerStatus.Stopped )
                            prvKillSerivice(lvServiceDescription);
                    }

                    prvUpdateServiceStates();
                }
                // Waits until every service reports Stopped, for about 10 seconds at most, so one
                // service that cannot be killed does not keep the click from returning.
                for (int lvWait = 0; lvWait < 50; lvWait++)
                {
                    System.Threading.Thread.Sleep(200);
                    prvUpdateServiceStates();
                    if (prvWasAllServicesStopped())
                        break;
                }
                prvInterruptPB.Value = 0;
            }
            else
            {
                System.Threading.Thread.Sleep(1000);
                prvUpdateServiceStates();
            }

            prvEnableAllButtons();
        }

        /// <summary>
        /// Looks up the service's process by its display name; if no process has that name, it
        /// tries again with every "WinService" removed from the name. Only the first matching
        /// process is killed, but every returned Process is disposed. Any exception, from the
        /// lookup or from Kill, is caught and traced, so callers carry on with their wait loops.
        /// </summary>
        private void prvKillSerivice(ServiceDescription parServiceDescription)
        {
            try
            {
		String lvName = parServiceDescription.pubServicesController.DisplayName; // service display name should be the same as the process name, if not search will not be possible
                Process[] lvProcesses = Process.GetProcessesByName(lvName);

                if ( lvProcesses.Length == 0 )
		{
                    // try to search for process by removing "WinService" from the name
		    lvName = lvName.Replace("WinService", "");
                    lvProcesses = Process.GetProcessesByName(lvName);
		}

                if (lvProcesses.Length != 0)
                {
                    Trace.WriteLine("Found and kiling " + lvName + " process");
                    lvProcesses[0].Kill();
                }
                foreach (Process lvProcess in lvProcesses)
                    lvProcess.Dispose();
            }
            catch (Exception)
            {
                Trace.WriteLine("Exception while kiling " + parServiceDescription.pubServicesController.DisplayName + " service");
            }
        }

        private void prvUpdate_Click(object sender, EventArgs e)
        {
            prvUpdateServiceStates();
        }

        private void prvServiceDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer components when disposing is true, then lets Form dispose the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The grid is read-only, single-select and has no add row, so its
        /// rows are exactly those added by prvFillGrid. The checkbox is set Checked and then
        /// Unchecked, so it starts unchecked.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServiceViewForm));
            this.prvServiceDataGridView = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.prvStart = new Button();
            this.prvStop = new Button();
            this.prvStartAll = new Button();
            this.prvStopAll = new Button();
            this.prvUpdate = new Button();
            this.prvInterrupt = new CheckBox();
            this.prvInterruptPB = new ProgressBar();
            ((ISupportInitialize)(this.prvServiceDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // prvServiceDataGridView
            // 
            this.prvServiceDataGridView.AllowUserToAddRows = false;
            this.prvServiceDataGridView.AllowUserToDeleteRows = false;
            this.prvServiceDataGridView.AllowUserToResizeColumns = false;
            this.prvServiceDataGridView.AllowUserToResizeRows = false;
            this.prvServiceDataGridView.ColumnHeadersHeight = 21;
            this.prvServiceDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.prvServiceDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.Column1,
                this.Column2});
            this.prvServiceDataGridView.Location = new Point(20, 18);
            this.prvServiceDataGridView.MultiSelect = false;
            this.prvServiceDataGridView.Name = "prvServiceDataGridView";
            this.prvServiceDataGridView.ReadOnly = true;
            this.prvServiceDataGridView.RowHeadersVisible = false;
            this.prvServiceDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.prvServiceDataGridView.Size = new Size(255, 118);
            this.prvServiceDataGridView.TabIndex = 0;
            this.prvServiceDataGridView.CellContentClick += new DataGridViewCellEventHandler(this.prvServiceDataGridView_CellContentClick);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Service Name";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 150;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Service State";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // prvStart
            // 
            this.prvStart.Location = new Point(290, 18);
            this.prvStart.Name = "prvStart";
            this.prvStart.Size = new Size(62, 23);
            this.prvStart.TabIndex = 1;
            this.prvStart.Text = "Start";
            this.prvStart.UseVisualStyleBackColor = true;
            this.prvStart.Click += new EventHandler(this.prvStart_Click);
            // 
            // prvStop
            // 
            this.prvStop.Location = new Point(290, 48);
            this.prvStop.Name = "prvStop";
            this.prvStop.Size = new Size(62, 23);
            this.prvStop.TabIndex = 2;
            this.prvStop.Text = "Stop";
            this.prvStop.UseVisualStyleBackColor = true;
            this.prvStop.Click += new EventHandler(this.prvStop_Click);
            // 
            // prvStartAll
            // 
            this.prvStartAll.Location = new Point(290, 78);
            this.prvStartAll.Name = "prvStartAll";
            this.prvStartAll.Size = new Size(62, 23);
            this.prvStartAll.TabIndex = 3;
            this.prvStartAll.Text = "Start All";
            this.prvStartAll.UseVisualStyleBackColor = true;
            this.prvStartAll.Click += new EventHandler(this.prvStartAll_Click);
            // 
            // prvStopAll
            // 
            this.prvStopAll.Location = new Point(290, 108);
            this.prvStopAll.Name = "prvStopAll";
            this.prvStopAll.Size = new Size(62, 23);
            this.prvStopAll.TabIndex = 4;
            this.prvStopAll.Text = "Stop All";
            this.prvStopAll.UseVisualStyleBackColor = true;
            this.prvStopAll.Click += new EventHandler(this.prvStopAll_Click);
            // 
            // prvUpdate
            // 
            this.prvUpdate.Location = new Point(290, 138);
            this.prvUpdate.Name = "prvUpdate";
            this.prvUpdate.Size = new Size(62, 23);
            this.prvUpdate.TabIndex = 5;
            this.prvUpdate.Text = "Update";
            this.prvUpdate.UseVisualStyleBackColor = true;
            this.prvUpdate.Click += new EventHandler(this.prvUpdate_Click);
            // 
            // prvInterrupt
            // 
            this.prvInterrupt.AutoSize = true;
            this.prvInterrupt.Checked = true;
            this.prvInterrupt.CheckState = CheckState.Unchecked;
            this.prvInterrupt.Location = new Point(40, 150);
            this.prvInterrupt.Name = "prvInterrupt";
            this.prvInterrupt.Size = new Size(198, 17);
            this.prvInterrupt.TabIndex = 6;
            this.prvInterrupt.Text = "Forcibly close services failing to stop";
            this.prvInterrupt.UseVisualStyleBackColor = true;
            // 
            // prvInterruptPB
            // 
            this.prvInterruptPB.Location = new Point(20, 179);
            this.prvInterruptPB.Name = "prvInterruptPB";
            this.prvInterruptPB.Size = new Size(332, 23);
            this.prvInterruptPB.TabIndex = 7;
            // 
            // ServiceViewForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(372, 221);
            this.Controls.Add(this.prvInterruptPB);
            this.Controls.Add(this.prvInterrupt);
            this.Controls.Add(this.prvUpdate);
            this.Controls.Add(this.prvStopAll);
            this.Controls.Add(this.prvStartAll);
            this.Controls.Add(this.prvStop);
            this.Controls.Add(this.prvStart);
            this.Controls.Add(this.prvServiceDataGridView);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ServiceViewForm";
            this.Text = "WELLAVEX Service Manager";
            ((ISupportInitialize)(this.prvServiceDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
