using System;
using System.Windows.Forms;
using System.Drawing;

namespace ConfApp
{
	/// <summary>
	/// Control shown in place of a plugin while it is not connected.
	/// </summary>
	class DisconnectedStateControl : Control
	{
		/// <summary>
		/// The connecting state.
		/// </summary>
		public enum State
		{
			/// <summary>
			/// Waiting to connect.
			/// </summary>
			AttemptingToConnect,

			/// <summary>
			/// Disconnected.
			/// </summary>
			Disconnected
		}

		// standard label
		Label label;
		// name of the plugin.
		String pluginName;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="plugin_name">Name of the plugin.</param>
		public DisconnectedStateControl(String plugin_name)
		{
			// The label and this control are both docked to fill, so the notice takes the whole
			// plugin panel.
			this.pluginName = plugin_name;
			this.SuspendLayout();

			this.label = new Label();
			this.label.Dock = DockStyle.Fill;
			this.Dock = DockStyle.Fill;

			this.BackColor = SystemColors.Control;

			this.label.Padding = new Padding(20);
			this.Controls.Add(this.label);

			this.ResumeLayout();

			// Starts in the disconnected text, since the control exists before any connection
			// attempt succeeds.
			this.ShowState(State.Disconnected);
		}

		/// <summary>
		/// Displays the current state of the control.
		/// </summary>
		/// <param name="state"></param>
		public void ShowState(State state)
		{
			// Any other state value leaves the previous text unchanged.
			switch (state)
			{
				case State.AttemptingToConnect:
					this.label.Text = this.pluginName + " is attempting to connect to the server...";
					break;
				case State.Disconnected:
					this.label.Text = this.pluginName + " is not connected to the server, please check the connection...";
					break;
			}
		}
	}
}
