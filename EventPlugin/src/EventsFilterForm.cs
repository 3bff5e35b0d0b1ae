/*
 * A modal dialog whose two properties read and write its controls directly. The caller sets them
 * before ShowDialog and reads them after it returns. The Close button only closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EventPlugin
{
	public class EventsFilterForm : System.Windows.Forms.Form
	{
		//
		// Public Methods
		//
		public int pubMaximumEventsNumber
		{
			// NumericUpDown throws ArgumentOutOfRangeException for values outside its range of 0
			// to 2000, so a stored maximum above 2000 fails here.
			set{prvMaxEventsNumberControl.Value = value;} 
			get{return (int)prvMaxEventsNumberControl.Value;}
		}

		public bool pubShowOnlyLoggerEvents
		{
			set{prvShowOnlyLogerEvents.Checked = value;} 
			get{return prvShowOnlyLogerEvents.Checked;}
		} 
		

		public EventsFilterForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.prvMaxEventsNumberControl = new System.Windows.Forms.NumericUpDown();
			this.prvMaximumEventNumberLabel = new System.Windows.Forms.Label();
			this.prvShowOnlyLogerEvents = new System.Windows.Forms.CheckBox();
			this.prvCloseButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.prvMaxEventsNumberControl)).BeginInit();
			this.SuspendLayout();
			// 
			// prvMaxEventsNumberControl
			// 
			this.prvMaxEventsNumberControl.Location = new System.Drawing.Point(184, 56);
			this.prvMaxEventsNumberControl.Maximum = new System.Decimal(new int[] {
																					  2000,
																					  0,
																					  0,
																					  0});
			this.prvMaxEventsNumberControl.Name = "prvMaxEventsNumberControl";
			this.prvMaxEventsNumberControl.TabIndex = 0;
			// 
			// prvMaximumEventNumberLabel
			// 
			this.prvMaximumEventNumberLabel.Location = new System.Drawing.Point(24, 60);
			this.prvMaximumEventNumberLabel.Name = "prvMaximumEventNumberLabel";
			this.prvMaximumEventNumberLabel.Size = new System.Drawing.Size(144, 16);
			this.prvMaximumEventNumberLabel.TabIndex = 1;
			this.prvMaximumEventNumberLabel.Text = "Maximum Event Number:";
			// 
			// prvShowOnlyLogerEvents
			// 
			this.prvShowOnlyLogerEvents.Location = new System.Drawing.Point(24, 16);
			this.prvShowOnlyLogerEvents.Name = "prvShowOnlyLogerEvents";
			this.prvShowOnlyLogerEvents.Size = new System.Drawing.Size(160, 24);
			this.prvShowOnlyLogerEvents.TabIndex = 2;
			this.prvShowOnlyLogerEvents.Text = "Show Only Logger Events";
			// 
			// prvCloseButton
			// 
			this.prvCloseButton.Location = new System.Drawing.Point(108, 90);
			this.prvCloseButton.Name = "prvCloseButton";
			this.prvCloseButton.Size = new System.Drawing.Size(112, 24);
			this.prvCloseButton.TabIndex = 3;
			this.prvCloseButton.Text = "Close";
			this.prvCloseButton.Click += new System.EventHandler(this.prvCloseButton_Click);
			// 
			// EventsFilterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 126);
			this.Controls.Add(this.prvCloseButton);
			this.Controls.Add(this.prvShowOnlyLogerEvents);
			this.Controls.Add(this.prvMaximumEventNumberLabel);
			this.Controls.Add(this.prvMaxEventsNumberControl);
			this.Name = "EventsFilterForm";
			this.Text = "Events Filter";
			((System.ComponentModel.ISupportInitialize)(this.prvMaxEventsNumberControl)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		//
		// Private Events
		//
		private void prvCloseButton_Click(object sender, System.EventArgs e)
		{
			// Closing a modal form this way sets DialogResult to Cancel, which the caller does not
			// check.
			Close();
		}
		
		private System.Windows.Forms.NumericUpDown prvMaxEventsNumberControl;
		private System.Windows.Forms.CheckBox prvShowOnlyLogerEvents;
		private System.Windows.Forms.Label prvMaximumEventNumberLabel;
		private System.Windows.Forms.Button prvCloseButton;
		private System.ComponentModel.Container components = null;	
	}
}
