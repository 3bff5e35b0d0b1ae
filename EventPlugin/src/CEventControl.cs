/*
 * Shows a bounded, filterable grid of event-log entries read through an ILoggerEventLog interface
 * and keeps it current. The interface must be set before pubInitializeControl, which builds the
 * table and grid styles, loads the latest entries, trims the table to the configured maximum,
 * applies the source filter and builds the menu. After that, a 200 ms timer asks the logger for
 * its current index and appends any entries after the last one shown. Pushed events go through
 * prvAddEventToArrayList, which forces a full reload when it finds a gap in the indexes. A Mutex
 * serializes these paths around the shared table and index state.
 */
using System;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using EventPluginTypes;

namespace EventPlugin
{
	public class CEventControl : System.Windows.Forms.UserControl
	{
		//
		// Public methods
		//
		public void pubInitializeControl()
		{
			// Initialization .............................................

			prvInitializeEventLogTable();

			// Remove old events from table ...............................

			prvRemoveEventsFromTableIfNeed();

			// Initialization of Menu Items ...............................

			prvInitializeMenuItems();

		}

		public void pubSetLoggerEventLogInterface(ILoggerEventLog parILoggerEventLog) 
		{
			// Only stored here; pubInitializeControl reads source names and entries through this
			// reference and throws if it is still null.
			prvILoggerEventLog = parILoggerEventLog;
		}

		public void pubMessageEvent(EventLogEntryInfo parEvent)
		{
			prvAddEventToArrayList(parEvent);
		}

		public MenuItem[] pubGetMenu()
		{
			// The one top-level Settings item carries the three child entries; it stays null until
			// pubInitializeControl has run prvInitializeMenuItems.
			MenuItem[] ret = new MenuItem[1];
			ret[0] = prvMenuItemSettings;
			return ret;
		}

		//
		// Private methods
		//

		// EventArray List and EventLogTable Methods ..................................................................

		private ArrayList prvNewEventArrayList = new ArrayList();
		/// <summary>
		/// Serializes prvAddEventToArrayList against the timer's table append, initialization and
		/// reload; a Mutex can be taken again by the thread that owns it, so OnReloadEvents may
		/// wait on it from either path.
		/// </summary>
		private Mutex prvNewEventArrayListMutex = new Mutex();
		/// <summary>
		/// Becomes true once a row has been added; while false, the timer does nothing and pushed
		/// events are accepted without an order check.
		/// </summary>
		private bool prvPreviousEventIndexExist = false;
		/// <summary>
		/// Holds the pubIndex of the last row added or event accepted, and is the position the
		/// timer resumes from.
		/// </summary>
		private int prvPreviousEventIndex = 0;

		/// <summary>
		/// Accepts an event only when its pubIndex is exactly one past prvPreviousEventIndex: with
		/// previous 5, pubIndex 6 is queued and previous becomes 6; pubIndex 5 or lower is dropped;
		/// pubIndex 8 is a gap, so previous becomes 8 and a full reload runs instead.
		/// </summary>
		private void prvAddEventToArrayList(EventLogEntryInfo parEvent)
		{
			prvNewEventArrayListMutex.WaitOne();

			int lPreviousEventIndex;
			int lNewEventIndex;
			bool lLostEventFlag = false;
			
			lNewEventIndex = parEvent.pubIndex-1;
			
			if(prvPreviousEventIndexExist == true) 
			{
				lPreviousEventIndex = prvPreviousEventIndex;
				if( lPreviousEventIndex < lNewEventIndex ) 
				{
					lLostEventFlag = true;
				}
				else if( lPreviousEventIndex > lNewEventIndex ) 
				{
					// The early return has to release the mutex itself, or every later WaitOne
					// from another thread would block for good.
					prvNewEventArrayListMutex.ReleaseMutex();
					return;
				}

				prvPreviousEventIndex = parEvent.pubIndex;
			}
			
			if(lLostEventFlag == false) prvNewEventArrayList.Add(parEvent);

			prvNewEventArrayListMutex.ReleaseMutex();

			// Runs after the release; the reload clears the pending list, resets the index state
			// and fetches up to the maximum again.
			if(lLostEventFlag == true) OnReloadEvents(null, null);
		}

		private void prvTimer_Tick(object sender, System.EventArgs e)
		{
			// Timer ticks run on the UI thread, but nothing happens until a row has set the index
			// and while the interface is present.
			if(prvPreviousEventIndexExist == true && prvILoggerEventLog != null)
			{
				int lNewEventIndex;
				try
				{
					lNewEventIndex = prvILoggerEventLog.pubGetCurrentIndex();
				}
				catch
				{
					// Dropping the interface after a failed read stops all later polling until
					// pubSetLoggerEventLogInterface is called again.
					prvILoggerEventLog = null;
					return;
				}

				if(prvPreviousEventIndex != lNewEventIndex)
				{
					ArrayList lEventArrayList = null;
					try
					{
						// A failed fetch leaves the list null and prvPreviousEventIndex unchanged,
						// so the next tick retries from the same place.
						lEventArrayList = prvILoggerEventLog.pubGetEventLogArrayStartingFrom(prvPreviousEventIndex);
					}
					catch{}

					if(lEventArrayList != null)
					{
						prvEventLogDataGrid.SuspendLayout();

						prvNewEventArrayListMutex.WaitOne();
						
						int lEventArrayCount = lEventArrayList.Count;
						for (int i=0; i < lEventArrayCount; i++)
						{
							// The oldest row goes only when the table is already full.
							if(prvEventLogDataTable.Rows.Count >= prvEventControlSettings.pubMaxEventsNumber)
								prvEventLogDataTable.Rows.RemoveAt(0);
							// Each added row moves prvPreviousEventIndex forward, so the next
							// fetch starts after the last row appended.
							prvAddEventToTable((EventLogEntryInfo)(lEventArrayList[i]));
						}
							
						prvNewEventArrayListMutex.ReleaseMutex();

						// Removes what the one-row-per-event removal above can leave, such as a
						// table that was already over the maximum.
						prvRemoveEventsFromTableIfNeed();

						prvEventLogDataGrid.ResumeLayout();
					}

				}
			}
		}

		/// <summary>
		/// Removes the earliest-added rows from the front: 250 rows with a maximum of 200 removes
		/// 50, a maximum of 0 empties the table, and a count at or under the maximum removes
		/// nothing.
		/// </summary>
		private void prvRemoveEventsFromTableIfNeed()
		{
			int lEventsNeedRemove;
			lEventsNeedRemove = prvEventLogDataTable.Rows.Count - prvEventControlSettings.pubMaxEventsNumber;
			if(lEventsNeedRemove > 0) 
			{
				for(int i=0; i < lEventsNeedRemove; i++) prvEventLogDataTable.Rows.RemoveAt(0);
			}
		}

		private void prvAddEventToTable(EventLogEntryInfo parEvent)
		{
			DataRow lRow = prvEventLogDataTable.NewRow();
			
			// Every column is a string, so Time holds the pubTime.ToString() text and sorts as
			// text.
			lRow["Type"] = parEvent.pubType;
			lRow["Time"] = parEvent.pubTime.ToString();
			lRow["Source"] = parEvent.pubSource;
			lRow["Message"] = parEvent.pubMessage;

			prvEventLogDataTable.Rows.Add(lRow);

			// Recording the index here turns on timer polling and the order check in
			// prvAddEventToArrayList.
			prvPreviousEventIndexExist = true;
			prvPreviousEventIndex = parEvent.pubIndex;
		}

		private void prvInitializeEventLogTable()
		{
			   
			string lDataSetName = "EventLogDataSet";
			string lTableName = "EventLogDataTable";
			// Each name serves as column name, HeaderText and MappingName; widths pair by
			// position, so "Message" gets 800.
			string[] lKeyName = new string[4]{"Type", "Time", "Source", "Message"};
			int[] lColumnSize = new int[4] {70, 120, 140, 800};
			int lColumnNumber = lColumnSize.Length;

			DataGridColumnStyle[] lColumnStyles = new DataGridColumnStyle[lColumnNumber];
		   

			DataSet lEventLogDataSet = new DataSet(lDataSetName);
			prvEventLogDataTable = lEventLogDataSet.Tables.Add(lTableName);
		   
			for (int i=0; i < lColumnNumber; i++)
			{
				prvEventLogDataTable.Columns.Add(lKeyName[i], System.Type.GetType("System.String"));

				DataGridTextBoxColumn lColumnTextBox = new DataGridTextBoxColumn();
				lColumnTextBox.Format = "";
				lColumnTextBox.FormatInfo = null;
				
				lColumnTextBox.HeaderText = lKeyName[i];
				lColumnTextBox.MappingName = lKeyName[i];
				lColumnTextBox.Width = lColumnSize[i];
				lColumnStyles[i] = lColumnTextBox;
			}

			DataGridTableStyle lEventLogTableStyle = new DataGridTableStyle();
			lEventLogTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			// The grid applies this style only because its MappingName equals the table name.
			lEventLogTableStyle.MappingName = lTableName;

			lEventLogTableStyle.GridColumnStyles.AddRange(lColumnStyles);
			lEventLogTableStyle.HeaderBackColor = System.Drawing.Color.PowderBlue;
			prvEventLogDataGrid.TableStyles.Add(lEventLogTableStyle);

			// ...................................................................................


			prvSourcesName = new string [prvILoggerEventLog.pubGetSourcesNumber()];
			// Source names are read once here and used by the source filter; later changes on the
			// logger side are picked up only on the next initialization.
			for(int i=0; i < prvSourcesName.Length; i++) 
			  prvSourcesName[i] = prvILoggerEventLog.pubGetSourceName(i);
			
			// The grid is bound to the view, so RowFilter hides rows without removing them, and
			// saving exports only the visible rows.
			prvEventLogDataView = new DataView(prvEventLogDataTable);
			prvEventLogDataView.AllowDelete = true;
			prvEventLogDataView.AllowEdit = true;
			prvEventLogDataView.AllowNew = true;

			prvEventLogDataGrid.DataSource = prvEventLogDataView;

			// Clearing, fetching, filling and filtering run under the mutex, so no pushed event is
			// queued between the clear and the refill.
			prvNewEventArrayListMutex.WaitOne();
			
			prvNewEventArrayList.Clear();
			prvEventLogDataTable.Clear();

			prvGetEventsTable();
			prvFillEventsTable();
			prvFilterEventsInTheTable();

			prvNewEventArrayListMutex.ReleaseMutex();
		}

		private void prvGetEventsTable()
		{
			prvILoggerEventLog.pubStopMonitoring();
			// The fetch sits between stop and start monitoring calls and replaces pubEventLogItems
			// with at most pubMaxEventsNumber entries.
			pubEventLogItems = prvILoggerEventLog.pubGetEventLogArray(prvEventControlSettings.pubMaxEventsNumber);
			prvILoggerEventLog.pubStartMonitoring();
		}

		private void prvFillEventsTable()
		{
			// pubEventLogItems must not be null; rows go in list order, so the last item's
			// pubIndex becomes the resume point.
			int lEventLogItemsCount = pubEventLogItems.Count;
			for (int i =0; i < lEventLogItemsCount; i++)
			{
				prvAddEventToTable((EventLogEntryInfo)(pubEventLogItems[i]));
			}
		}

		private static string prvEscapeFilterValue(string parValue)
		{
			if(parValue == null) return parValue;
			// Doubles single quotes so a name can sit inside a RowFilter string literal, as a'b
			// becomes a''b; null is returned as is, and concatenation treats it as empty.
			return parValue.Replace("'", "''");
		}

		private void prvFilterEventsInTheTable()
		{
			if(prvEventControlSettings.pubShowOnlyLoggerEvents == true)
			{
				if(prvSourcesName.Length > 0)
				{
					string lFilter;
					// With sources A and B the result is Source='A'OR Source='B'; with no sources
					// the current filter is left unchanged.
					lFilter = "Source='" + prvEscapeFilterValue(prvSourcesName[0]) + "'";
					for (int i=1; i < prvSourcesName.Length; i++) lFilter = lFilter + "OR Source='" + prvEscapeFilterValue(prvSourcesName[i]) + "'";
					prvEventLogDataView.RowFilter = lFilter;
				}

			}
			else 	prvEventLogDataView.RowFilter = "";		
		}

		// MenuItems .........................................................................................

		private void OnEventsFilter(object sender, System.EventArgs e)
		{
			EventsFilterForm lEventsFilterForm = new EventsFilterForm();
			lEventsFilterForm.pubMaximumEventsNumber = prvEventControlSettings.pubMaxEventsNumber;
			lEventsFilterForm.pubShowOnlyLoggerEvents = prvEventControlSettings.pubShowOnlyLoggerEvents;
			// The dialog result is not checked, so its values are taken however the dialog was
			// closed.
			lEventsFilterForm.ShowDialog();

			prvEventControlSettings.pubMaxEventsNumber = lEventsFilterForm.pubMaximumEventsNumber;
			prvEventControlSettings.pubShowOnlyLoggerEvents = lEventsFilterForm.pubShowOnlyLoggerEvents;
			prvEventControlSettings.pubWriteSettings();

			prvEventLogDataGrid.SuspendLayout();

			// Lowering the maximum drops the oldest rows at once; raising it fetches nothing, and
			// the table grows only with new entries.
			prvRemoveEventsFromTableIfNeed();
			prvFilterEventsInTheTable();

			prvEventLogDataGrid.ResumeLayout();
		}

		private void OnSaveEvents(object sender, System.EventArgs e)
		{
			SaveFileDialog lSaveFileDialogForm = new SaveFileDialog();

			lSaveFileDialogForm.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
			lSaveFileDialogForm.FilterIndex = 1 ;
			lSaveFileDialogForm.RestoreDirectory = true ;
                
			if (lSaveFileDialogForm.ShowDialog() == DialogResult.OK)
			{
				// An existing file with the chosen name is overwritten.
				StreamWriter lStreamWriter = new StreamWriter(lSaveFileDialogForm.FileName);
								
				if(lStreamWriter != null)
				{
					// Walks the view, so only rows passing the current filter are written, in view
					// order, each as "Type; Time; Source; Message".
					int lEventsNumber = prvEventLogDataView.Count;

					for (int i = 0; i < lEventsNumber; i++)
					{
						DataRowView lDataRow = prvEventLogDataView[i];
						
						string lText = lDataRow["Type"].ToString() +  "; " 
							            + lDataRow["Time"].ToString() + "; " 
							            + lDataRow["Source"].ToString() + "; "
							            + lDataRow["Message"].ToString();

						lStreamWriter.WriteLine(lText);
					}
					lStreamWriter.Close();
				}
			}
		}

		private void OnReloadEvents(object sender, System.EventArgs e)
		{
			prvEventLogDataGrid.SuspendLayout();

			prvNewEventArrayListMutex.WaitOne();
		  
			prvNewEventArrayList.Clear();

			// The refill sets this again from the last entry; if the logger returns nothing,
			// polling stays idle until a row is added.
			prvPreviousEventIndexExist = false;
			prvPreviousEventIndex = 0;

			prvEventLogDataTable.Clear();

			prvGetEventsTable();
			prvFillEventsTable();
			prvFilterEventsInTheTable();

			prvNewEventArrayListMutex.ReleaseMutex();

			prvEventLogDataGrid.ResumeLayout();
		}

		private void prvInitializeMenuItems()
		{
			
			// Memu Item Settings ---------------------------------------------------------------------------

			prvMenuItemSettings = new MenuItem();
			prvMenuItemEventsFilter = new MenuItem();
			prvMenuItemSaveEvents = new MenuItem();
			prvMenuItemReloadEvents = new MenuItem();
            
			//
			// prvMenuItemSettings
			//
			this.prvMenuItemSettings.Index = -1;
			this.prvMenuItemSettings.Text = "&Settings";
			// Children are added in the order of their Index values 0, 1 and 2.
			this.prvMenuItemSettings.MenuItems.Add(this.prvMenuItemEventsFilter);
			this.prvMenuItemSettings.MenuItems.Add(this.prvMenuItemSaveEvents);
			this.prvMenuItemSettings.MenuItems.Add(this.prvMenuItemReloadEvents);

			//
			// prvMenuItemEventsFilter
			//
			this.prvMenuItemEventsFilter.Index = 0;
			this.prvMenuItemEventsFilter.Text = "Events Filter...";
			this.prvMenuItemEventsFilter.Click += new System.EventHandler(this.OnEventsFilter);

			//
			// prvMenuItemSaveEvents
			//
			this.prvMenuItemSaveEvents.Index = 1;
			this.prvMenuItemSaveEvents.Text = "Save Events...";
			this.prvMenuItemSaveEvents.Click += new System.EventHandler(this.OnSaveEvents);

			//
			// prvMenuItemReloadEvents
			//
			this.prvMenuItemReloadEvents.Index = 2;
			this.prvMenuItemReloadEvents.Text = "Reload Events";
			this.prvMenuItemReloadEvents.Click += new System.EventHandler(this.OnReloadEvents);

		}

		// Constructors Destructors ------------------------------------------------------------------------

		public CEventControl()
		{
			// Read Settings .................................................
			
			prvEventControlSettings = (EventControlSettings)EventControlSettings.pubReadSettings();
			// When pubReadSettings returns null, defaults are built and written straight back to
			// the settings file.
			if(prvEventControlSettings == null) {
				prvEventControlSettings = new EventControlSettings();
				prvEventControlSettings.pubWriteSettings();
			}

			InitializeComponent();
			// Starting before an interface exists is harmless, because the tick checks for both an
			// index and an interface.
			prvTimer.Start();
		}

		/// <summary>
		/// The timer is stopped on every call, including when disposing is false.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stop polling timer ...........................................

			prvTimer.Stop();

			// Clean up any resources being used.

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Timer prvTimer;
	
		private ILoggerEventLog prvILoggerEventLog;
		
		private System.Windows.Forms.MenuItem prvMenuItemSettings;
		private System.Windows.Forms.MenuItem prvMenuItemEventsFilter;
		private System.Windows.Forms.MenuItem prvMenuItemSaveEvents;
		private System.Windows.Forms.MenuItem prvMenuItemReloadEvents;

		private System.Data.DataTable prvEventLogDataTable;
		private System.Data.DataView prvEventLogDataView;

		private EventControlSettings prvEventControlSettings;
		private String[] prvSourcesName;

		/// <summary>
		/// prvGetEventsTable overwrites this on each initialization and reload, so a list assigned
		/// from outside lasts only until then.
		/// </summary>
		public ArrayList pubEventLogItems;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			prvEventLogDataGrid = new System.Windows.Forms.DataGrid();
			prvTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(prvEventLogDataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// prvEventLogDataGrid
			// 
			prvEventLogDataGrid.AllowNavigation = false;
			prvEventLogDataGrid.DataMember = "";
			prvEventLogDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			prvEventLogDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			prvEventLogDataGrid.Location = new System.Drawing.Point(0, 0);
			prvEventLogDataGrid.Name = "prvEventLogDataGrid";
			prvEventLogDataGrid.ReadOnly = true;
			prvEventLogDataGrid.Size = new System.Drawing.Size(336, 264);
			prvEventLogDataGrid.TabIndex = 0;
			// 
			// prvTimer
			// 
			prvTimer.Interval = 200;
			prvTimer.Tick += new System.EventHandler(prvTimer_Tick);

			//
			// CEventControl
			// 
			this.Controls.Add(prvEventLogDataGrid);
			this.Name = "CEventControl";
			this.Size = new System.Drawing.Size(336, 264);

			((System.ComponentModel.ISupportInitialize)(prvEventLogDataGrid)).EndInit();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.DataGrid prvEventLogDataGrid;
		#endregion
	}
}
