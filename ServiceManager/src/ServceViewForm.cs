/*
 * Shows a fixed set of Windows services in a two-column grid of display name and state text, and
 * lets the user start or stop one service or all of them. The constructor builds the designer
 * controls, then asks each service for its status and keeps a ServiceDescription entry for every
 * one that answered. Every action issues service controller calls and waits with Sleep_DoEvents so
 * the window keeps repainting. It then refreshes the cached status strings and grid cells through
 * prvUpdateServiceStates. When the "forcibly close" box is checked, stop actions poll with a
 * progress bar and kill the service process if it is still running.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ServiceProcess;

namespace ServiceManager {

    public class ServceViewForm : Form {

        /// <summary>
        /// Pairs one service controller with the two strings shown in its grid row: index 0 holds
        /// the display name and index 1 holds the last status text read.
        /// </summary>
        public class ServiceDescription{
            public ServiceController pubServicesController;
            public string [] pubServiceNameState = new string [2];

        } // ServiceDescription


        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the entries for services that answered at startup, in the same order their rows
        /// were added to the grid.
        /// </summary>
        private ArrayList prvServiceDescriptions;

        //-----------------------------------------------------------------------------
        // Start ServceViewForm
        //---------------------
        public ServceViewForm(){
            InitializeComponent();
            prvFillGrid();
        } //ServceViewForm
        //-----------------------------------------------------------------------------
        // End ServceViewForm
        //-------------------


        //-----------------------------------------------------------------------------
        // Start prvFillGrid
        //---------------------
        void prvFillGrid(){
            // A fresh list on each call, so the grid and the list stay in step only when the grid
            // starts empty, as it does at construction.
            prvServiceDescriptions = new ArrayList();

            // prvServices and prvServicesNames are parallel arrays, so index i gives both the
            // service name to connect to and the text shown for it.
            for (int i = 0; i < prvServices.Length; i++) {
                try {
                    // Building the controller does not query the service, but reading Status does,
                    // and it throws for a service that is not installed. The empty catch then
                    // skips that service, leaving it out of both the list and the grid.
                    ServiceController a_controller = new ServiceController (prvServices [i]);
                    string stat = a_controller.Status.ToString();
                
                    ServiceDescription a_service_desc = new ServiceDescription ();
                    a_service_desc.pubServicesController = a_controller;  
                    a_service_desc.pubServiceNameState [0] = prvServicesNames[i];
                    a_service_desc.pubServiceNameState [1] = stat;

                    prvServiceDescriptions.Add (a_service_desc);

                    // The string array is passed as the params object[] of Rows.Add, so element 0
                    // fills the name column and element 1 fills the state column.
                    prvServiceDataGridView.Rows.Add (a_service_desc.pubServiceNameState);
                }
                catch {
                }
            } //i
        } //prvFillGrid
        //-----------------------------------------------------------------------------
        // End prvFillGrid
        //-------------------

        //-----------------------------------------------------------------------------
        // Start StopService
        //------------------
        private string StopService (string service_name){
           // Looks up the entry by its display name, not by its service name.
           var a_service_desc = prvFindController(service_name);
           var a_servicec = a_service_desc.pubServicesController;
            try{
                // Stop throws if the service cannot accept the request, for example when it is
                // already stopped. The error is swallowed, and the refreshed status below shows
                // what happened.
                a_servicec.Stop();
            }
            catch  {
            }
            // Waits about one second while pumping messages, then refreshes so Status is read
            // again from the service rather than from the controller's cached value.
            Sleep_DoEvents ( 1000 );
            a_servicec.Refresh ();

            // The assignment both stores the new status text in the entry and returns it to the
            // caller.
            return a_service_desc.pubServiceNameState [1] =  a_servicec.Status.ToString ();
        } //StopService
        //-----------------------------------------------------------------------------
        // End StopService
        //------------------

        //-----------------------------------------------------------------------------
        // Start StartService
        //-------------------
        private string StartService (string service_name){
           var a_service_desc = prvFindController(service_name);
           var a_servicec = a_service_desc.pubServicesController;
            try{
                a_servicec.Start();
            }
            catch  {
            }
            Sleep_DoEvents(1000);
            a_servicec.Refresh ();
            // Same pattern as StopService: request, wait about one second, refresh, and store and
            // return the status text.
            return a_service_desc.pubServiceNameState [1] =  a_servicec.Status.ToString ();
        } //StartService
        //-----------------------------------------------------------------------------
        // End StartService
        //-------------------
        //-----------------------------------------------------------------------------
        // Start GetServiceState
        //----------------------
        private string GetServiceState (string service_name){
            var a_service_desc = prvFindController(service_name);
            // Returns the stored status text without querying the service, so the result is only
            // as fresh as the last refresh.
            return a_service_desc.pubServiceNameState [1];            
        } //GetServiceState
        //-----------------------------------------------------------------------------
        // GetServiceState
        //----------------



        //-----------------------------------------------------------------------------
        // Start prvFindController
        //------------------------
        ServiceDescription prvFindController(string parServiceName){
            ServiceDescription a_service_desc = null;
            // Scans in list order and stops at the first entry whose display name matches by
            // ordinal string equality. With an empty list the method returns null.
            for (int i = 0; i < prvServiceDescriptions.Count; i++) {
                a_service_desc = (ServiceDescription) prvServiceDescriptions [i];
                if (a_service_desc.pubServiceNameState [0] == parServiceName) break;                
            } //i

            return a_service_desc;
        } //prvFindController
        //-----------------------------------------------------------------------------
        // End prvFindController
        //------------------------
        //-----------------------------------------------------------------------------
        // Start prvWasAllServicesStopped
        //-------------------------------
        private bool prvWasAllServicesStopped (){
            for (int i = 0; i < prvServiceDescriptions.Count; i++) {
                var a_service_desc = (ServiceDescription) prvServiceDescriptions [i];
                // Status is the controller's cached value, so callers run prvUpdateServiceStates
                // first to make this check reflect the live state.
                if (a_service_desc.pubServicesController.Status != ServiceControllerStatus.Stopped) return false;
            } //i

            return true;
            
        } //prvWasAllServicesStopped
        //-----------------------------------------------------------------------------
        // End prvWasAllServicesStopped
        //------------------------------

        //-----------------------------------------------------------------------------
        // Start prvUpdateServiceStates
        //-----------------------------
        private void prvUpdateServiceStates (){
            for (int i = 0; i < prvServiceDescriptions.Count; i++) {
                var a_service_desc = (ServiceDescription) prvServiceDescriptions [i];
                // Refresh is needed because ServiceController keeps the Status it last read.
                // Because the controller objects are shared, handlers that hold the same
                // controller also see the new value.
                a_service_desc.pubServicesController.Refresh();
                a_service_desc.pubServiceNameState [1] =  a_service_desc.pubServicesController.Status.ToString ();
                // Finds the grid row by comparing the first cell text with the entry's display
                // name, and updates only the first match.
                for (int j = 0; j < prvServiceDataGridView.Rows.Count; j++) {
                    if (prvServiceDataGridView.Rows [j].Cells [0].Value.ToString() == a_service_desc.pubServiceNameState[0]){
                        prvServiceDataGridView.Rows [j].Cells [1].Value = a_service_desc.pubServiceNameState [1];
                        break;
                    }
                    
                } //j
            
            } //i
        } //prvUpdateServiceStates
        //-----------------------------------------------------------------------------
        // End prvUpdateServiceStates
        //-----------------------------
        //-----------------------------------------------------------------------------
        // Start Sleep_DoEvents
        //---------------------
        private void Sleep_DoEvents (int timeout){
            // Below 50 ms it sleeps once without processing window messages.
            if (timeout < 50) System.Threading.Thread.Sleep(timeout);
            else{
                // Integer division drops the remainder. For example, 1000 gives 20 slices of 50
                // ms, while 620 gives 12 slices, which is 600 ms. DoEvents between slices lets the
                // form repaint and handle input during the wait.
                for (int i = 0; i < timeout/50; i++) {
                    System.Threading.Thread.Sleep(50);
                    System.Windows.Forms.Application.DoEvents(); 
                }
            }
        } //Sleep_DoEvents
        //-----------------------------------------------------------------------------
        // End Sleep_DoEvents
        //-------------------


        private Button prvStart;
        private Button prvStop;
        private Button prvStartAll;
        private Button prvStopAll;
        private Button prvUpdate;
        private CheckBox prvInterrupt;
        private ProgressBar prvInterruptPB;
        /// <summary>
        /// Service names passed to ServiceController, index-aligned with prvServicesNames below.
        /// </summary>
        string [] prvServices = new string[] {"BelleVelWinService",
                                              "WellavexEventWinService",
                                              "BraneNo",
                                              "TorraNix"};

        /// <summary>
        /// Text shown in the grid's name column and used as the key by prvFindController and
        /// prvUpdateServiceStates.
        /// </summary>
        string [] prvServicesNames = new string[] {"WELLAVEX Config Service",
                                                   "WELLAVEX Event Service",
                                                   "WELLAVEX Logger Service",
                                                   "WELLAVEX Purge Service"};

        DataGridView prvServiceDataGridView;
        DataGridViewTextBoxColumn Column1;
        DataGridViewTextBoxColumn Column2;

        //-----------------------------------------------------------------------------
        // Start prvStart_Click
        //---------------------
        private void prvStart_Click (object sender, EventArgs e){
            if (prvServiceDataGridView.CurrentRow == null) return;
            // The first cell holds the display name, which is the key prvFindController expects.
            var a_service = prvServiceDataGridView.CurrentRow.Cells[0].Value.ToString();
            prvServiceDataGridView.CurrentRow.Cells [1].Value = StartService (a_service);
        } //prvStart_Click
        //-----------------------------------------------------------------------------
        // End prvStart_Click
        //-------------------

        //-----------------------------------------------------------------------------
        // Start prvStop_Click
        //--------------------
        private void prvStop_Click (object sender, EventArgs e){
            if (prvServiceDataGridView.CurrentRow == null) return;
            // Disables the buttons and checkbox so that clicks handled by DoEvents during the
            // waits below cannot start another action.
            EnableControls (false);
            // Uses the selected row's name text to get the entry, whose controller is shared with
            // the list.
            var a_service_desc = prvFindController(prvServiceDataGridView.CurrentRow.Cells[0].Value.ToString());
            var a_servicec = a_service_desc.pubServicesController;

            try{
                a_servicec.Stop();
            }
            catch  {
            }
            Sleep_DoEvents ( 1000 );
            a_servicec.Refresh ();
            a_service_desc.pubServiceNameState [1] =  a_servicec.Status.ToString ();
            prvServiceDataGridView.CurrentRow.Cells [1].Value = a_service_desc.pubServiceNameState [1];

            // The checkbox starts checked, as set in InitializeComponent.
            if (prvInterrupt.Checked) {
                // Each pass waits about one second and adds 2 to the bar. Starting from 0, this
                // allows at most 50 passes, roughly 50 seconds, before the process is killed.
                while (prvInterruptPB.Value < 100) {
                    Sleep_DoEvents(1000);               
                    prvInterruptPB.Value += 2;
                    prvUpdateServiceStates();
                    // The status here is current because prvUpdateServiceStates has just refreshed
                    // this same controller object.
                    if (a_servicec.Status == ServiceControllerStatus.Stopped) break;
                } //while
                // Still not stopped after the wait, so the service's process is looked up and
                // killed.
                if (a_servicec.Status != ServiceControllerStatus.Stopped) {
                    prvKillSerivice(a_service_desc);
                    prvUpdateServiceStates();
                }
                // After the kill, poll every 600 ms until this service reports Stopped, for about
                // 30 s at most. The controls stay disabled until then.
                for (int i = 0; i < 50; i++) {
                    Sleep_DoEvents (600);               
                    prvUpdateServiceStates();
                    if (a_servicec.Status == ServiceControllerStatus.Stopped) break;
                } //while
                // Resets the bar so the next forced stop gets the full waiting period again.
                prvInterruptPB.Value = 0;
            } //if
            else { //not interrupt
                // Without forcing, it waits one more second and refreshes every row. The service
                // may still be reported as stopping.
                Sleep_DoEvents(1000);
                prvUpdateServiceStates();
            }
            EnableControls(true);
        } //prvStop_Click
        //-----------------------------------------------------------------------------
        // End prvStop_Click
        //-------------------

        //-----------------------------------------------------------------------------
        // Start prvStartAll_Click
        //------------------------
        private void prvStartAll_Click (object sender, EventArgs e){
            EnableControls (false);
            // Sends a start request to every listed service without waiting between them. Requests
            // that throw, such as for a service already running, are ignored.
            for (int i = 0; i < prvServiceDescriptions.Count; i++) {
                var a_service_desc = (ServiceDescription) prvServiceDescriptions [i];
                try{
                    a_service_desc.pubServicesController.Start();
                }
                catch  {
                }
            } //i
            // A single one-second wait, so slow services may still show as starting until Update
            // is pressed.
            Sleep_DoEvents ( 1000 );
            prvUpdateServiceStates();
            EnableControls(true);
        } //prvStartAll_Click
        //-----------------------------------------------------------------------------
        // End prvStartAll_Click
        //------------------------
        //-----------------------------------------------------------------------------
        // Start EnableControls
        //---------------------
        private void EnableControls (bool value){
            // Chained assignment gives all six interactive controls the same enabled state.
            prvUpdate.Enabled = prvInterrupt.Enabled = prvStart.Enabled = prvStop.Enabled = prvStartAll.Enabled = prvStopAll.Enabled = value;
        } //EnableControls
        //-----------------------------------------------------------------------------
        // End EnableControls
        //---------------------

        //-----------------------------------------------------------------------------
        // Start prvStopAll_Click
        //-----------------------
        private void prvStopAll_Click(object sender, EventArgs e){
            EnableControls(false);
            // Sends every stop request first, so the services shut down in parallel before any
            // waiting starts.
            for (int i = 0; i < prvServiceDescriptions.Count; i++) {
                var a_service_desc = (ServiceDescription) prvServiceDescriptions [i];
                try{
                    a_service_desc.pubServicesController.Stop();
                }
                catch  {
                }
            } //i

            if (prvInterrupt.Checked) {
                // Each pass waits about half a second and adds 2 to the bar, so at most 50 passes,
                // roughly 25 seconds. It ends early once every service reports Stopped.
                while (prvInterruptPB.Value < 100) {
                    Sleep_DoEvents(500);               
                    prvInterruptPB.Value += 2;
                    prvUpdateServiceStates();
                    if (prvWasAllServicesStopped()) break;
                } //while
                if (!prvWasAllServicesStopped()) {
                    // Kills only the services whose refreshed status is not Stopped and leaves the
                    // rest alone.
                    for (int i = 0; i < prvServiceDescriptions.Count; i++) {
                        var a_service_desc = (ServiceDescription)prvServiceDescriptions[i];
                        if (a_service_desc.pubServicesController.Status != ServiceControllerStatus.Stopped) prvKillSerivice(a_service_desc);
                    } //for
                    prvUpdateServiceStates();
                }
                // Poll every 200 ms until every service reports Stopped, for about 10 s at most,
                // before the progress bar is reset and the controls are re-enabled.
                for (int i = 0; i < 50; i++) {
                    Sleep_DoEvents(200);
                    prvUpdateServiceStates();
                    if (prvWasAllServicesStopped()) break;
                } //while
                prvInterruptPB.Value = 0;
            } //if
            else { //not interrupt
                Sleep_DoEvents(1000);
                prvUpdateServiceStates();
            }
            EnableControls(true);
        } //prvStopAll_Click
        //-----------------------------------------------------------------------------
        // End prvStopAll_Click
        //------------------------

        //-----------------------------------------------------------------------------
        // Start prvKillSerivice
        //----------------------
        private void prvKillSerivice (ServiceDescription parServiceDescription){
            try {
                // The controller's display name is used as the process name to search for.
                var service_name = parServiceDescription.pubServicesController.DisplayName;
                // GetProcessesByName takes a name without the .exe extension and returns an empty
                // array when nothing matches.
                System.Diagnostics.Process [] allProcesses = System.Diagnostics.Process.GetProcessesByName(service_name);
                if (allProcesses.Length == 0){
                    // Second attempt with the text "WinService" removed from the name, used only
                    // when the first lookup found nothing.
                    service_name = service_name.Replace("WinService","");
                    allProcesses = System.Diagnostics.Process.GetProcessesByName (service_name);
                }
                if (allProcesses.Length != 0) {
                    // Only the first matching process is killed. Any failure, such as being denied
                    // access, is swallowed by the outer catch.
                    allProcesses [0].Kill();
                }
                // Releases the handles of every process object returned, not just the one that was
                // killed.
                foreach (var a_process in allProcesses) a_process.Dispose();
            } 
            catch {
            }
        } //prvKillSerivice
        //-----------------------------------------------------------------------------
        // End prvKillSerivice
        //----------------------
        //-----------------------------------------------------------------------------
        // Start prvUpdate_Click
        //----------------------
        private void prvUpdate_Click (object sender, EventArgs e){
            // Re-reads every service's status and rewrites the state column, without changing any
            // service.
            prvUpdateServiceStates();
        } //prvUpdate_Click
        //-----------------------------------------------------------------------------
        // End prvUpdate_Click
        //----------------------

        private void prvServiceDataGridView_CellContentClick (object sender, DataGridViewCellEventArgs e){
        }

        private void prvInterrupt_CheckedChanged (object sender, EventArgs e){
        }

        //-----------------------------------------------------------------------------
        // Start InitializeComponent
        //--------------------------
        private void InitializeComponent(){
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ServceViewForm));
            this.prvServiceDataGridView = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.prvStart = new System.Windows.Forms.Button();
            this.prvStop = new System.Windows.Forms.Button();
            this.prvStartAll = new System.Windows.Forms.Button();
            this.prvStopAll = new System.Windows.Forms.Button();
            this.prvUpdate = new System.Windows.Forms.Button();
            this.prvInterrupt = new System.Windows.Forms.CheckBox();
            this.prvInterruptPB = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.prvServiceDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // prvServiceDataGridView
            // 
            this.prvServiceDataGridView.AllowUserToAddRows = false;
            this.prvServiceDataGridView.AllowUserToDeleteRows = false;
            this.prvServiceDataGridView.AllowUserToResizeColumns = false;
            this.prvServiceDataGridView.AllowUserToResizeRows = false;
            this.prvServiceDataGridView.ColumnHeadersHeight = 21;
            this.prvServiceDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.prvServiceDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.prvServiceDataGridView.Location = new System.Drawing.Point(20, 18);
            this.prvServiceDataGridView.MultiSelect = false;
            this.prvServiceDataGridView.Name = "prvServiceDataGridView";
            this.prvServiceDataGridView.ReadOnly = true;
            this.prvServiceDataGridView.RowHeadersVisible = false;
            this.prvServiceDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.prvServiceDataGridView.Size = new System.Drawing.Size(255, 118);
            this.prvServiceDataGridView.TabIndex = 0;
            this.prvServiceDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.prvServiceDataGridView_CellContentClick);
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
            this.prvStart.Location = new System.Drawing.Point(290, 18);
            this.prvStart.Name = "prvStart";
            this.prvStart.Size = new System.Drawing.Size(62, 23);
            this.prvStart.TabIndex = 1;
            this.prvStart.Text = "Start";
            this.prvStart.UseVisualStyleBackColor = true;
            this.prvStart.Click += new System.EventHandler(this.prvStart_Click);
            // 
            // prvStop
            // 
            this.prvStop.Location = new System.Drawing.Point(290, 48);
            this.prvStop.Name = "prvStop";
            this.prvStop.Size = new System.Drawing.Size(62, 23);
            this.prvStop.TabIndex = 2;
            this.prvStop.Text = "Stop";
            this.prvStop.UseVisualStyleBackColor = true;
            this.prvStop.Click += new System.EventHandler(this.prvStop_Click);
            // 
            // prvStartAll
            // 
            this.prvStartAll.Location = new System.Drawing.Point(290, 78);
            this.prvStartAll.Name = "prvStartAll";
            this.prvStartAll.Size = new System.Drawing.Size(62, 23);
            this.prvStartAll.TabIndex = 3;
            this.prvStartAll.Text = "Start All";
            this.prvStartAll.UseVisualStyleBackColor = true;
            this.prvStartAll.Click += new System.EventHandler(this.prvStartAll_Click);
            // 
            // prvStopAll
            // 
            this.prvStopAll.Location = new System.Drawing.Point(290, 108);
            this.prvStopAll.Name = "prvStopAll";
            this.prvStopAll.Size = new System.Drawing.Size(62, 23);
            this.prvStopAll.TabIndex = 4;
            this.prvStopAll.Text = "Stop All";
            this.prvStopAll.UseVisualStyleBackColor = true;
            this.prvStopAll.Click += new System.EventHandler(this.prvStopAll_Click);
            // 
            // prvUpdate
            // 
            this.prvUpdate.Location = new System.Drawing.Point(290, 138);
            this.prvUpdate.Name = "prvUpdate";
            this.prvUpdate.Size = new System.Drawing.Size(62, 23);
            this.prvUpdate.TabIndex = 5;
            this.prvUpdate.Text = "Update";
            this.prvUpdate.UseVisualStyleBackColor = true;
            this.prvUpdate.Click += new System.EventHandler(this.prvUpdate_Click);
            // 
            // prvInterrupt
            // 
            this.prvInterrupt.AutoSize = true;
            this.prvInterrupt.Checked = true;
            this.prvInterrupt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.prvInterrupt.Location = new System.Drawing.Point(40, 150);
            this.prvInterrupt.Name = "prvInterrupt";
            this.prvInterrupt.Size = new System.Drawing.Size(198, 17);
            this.prvInterrupt.TabIndex = 6;
            this.prvInterrupt.Text = "Forcibly close services failing to stop";
            this.prvInterrupt.UseVisualStyleBackColor = true;
            this.prvInterrupt.CheckedChanged += new System.EventHandler(this.prvInterrupt_CheckedChanged);
            // 
            // prvInterruptPB
            // 
            this.prvInterruptPB.Location = new System.Drawing.Point(20, 179);
            this.prvInterruptPB.Name = "prvInterruptPB";
            this.prvInterruptPB.Size = new System.Drawing.Size(332, 23);
            this.prvInterruptPB.TabIndex = 7;
            // 
            // ServceViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 221);
            this.Controls.Add(this.prvInterruptPB);
            this.Controls.Add(this.prvInterrupt);
            this.Controls.Add(this.prvUpdate);
            this.Controls.Add(this.prvStopAll);
            this.Controls.Add(this.prvStartAll);
            this.Controls.Add(this.prvStop);
            this.Controls.Add(this.prvStart);
            this.Controls.Add(this.prvServiceDataGridView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ServceViewForm";
            this.Text = "WELLAVEX Service Manager";
            ((System.ComponentModel.ISupportInitialize)(this.prvServiceDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        //-----------------------------------------------------------------------------
        // End InitializeComponent
        //------------------------

        //-----------------------------------------------------------------------------
        // Start Dispose
        //--------------
        protected override void Dispose(bool disposing){
            // Disposes the designer component container when one exists, then lets the base Form
            // release its controls.
            if (disposing && (components != null)){
                components.Dispose();
            }
            base.Dispose(disposing);
        } //Dispose
        //-----------------------------------------------------------------------------
        // End Dispose
        //--------------

    } //ServceViewForm
}
