using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using Common;

namespace ConfApp
{
	/// <summary>
	/// This class wrapps one or many IPlugins and it's or their associated IConnections.
	/// </summary>
	public class PluginWrapper
	{
		// Main plugin
		IPlugin plugin = null;
		// control shown when disconnected
		Control disconnectedControl = null;
		// control for this.Control
		Panel controlContainer = null;
		// Control currently for controlContainer.
		Control mainControl = null;
		// Main connection
		ConnectionWrapper mainConnection = null;

		/// <summary>
		/// Gets the name of the plugin.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the caption of the plugin.
		/// </summary>
		public string Caption { get; private set; }

		/// <summary>
		/// Gets the icon of the plugin.
		/// </summary>
		public Icon Icon { get; private set; }

		/// <summary>
		/// Gets the control to be put into a container.
		/// </summary>
		public Control Control
		{
			get
			{
				return this.controlContainer;
			}
		}
		/// <summary>
		/// Gets the menus for the plugin.
		/// </summary>
		public MenuItem[] Menus
		{
			get
			{
				return plugin.GetMenu();
			}
		}
		/// <summary>
		/// Gets the IPlugin attached.
		/// </summary>
		public IPlugin IPlugin
		{
			get
			{
				return plugin;
			}
		}

		/// <summary>
		/// Gets the version of the plugin.
		/// </summary>
		public String Version
		{
			get
			{
				return IPlugin.GetVersion();
			}
		}

		/// <summary>
		/// Is the IConnection attached with this plugin connected to the server.
		/// </summary>
		public bool IsConnected { get; private set; }

		/// <summary>
		/// Gets the status text string.
		/// </summary>
		/// <returns></returns>
		public String GetStatusText()
		{
			return this.mainConnection.GetStatusText();
		}

		/// <summary>
		/// Handle changes in this.controlContainer.VisibleChanged event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="a"></param>
		private void controlContainer_VisibleChanged(object sender, EventArgs a)
		{
			// since this event may be fired before this.IsConnected is set, we have to check.
			if (IsConnected && (this.mainControl != null))
			{
				// If disconnected because the end point was closed, the call may throw a socket exception.
				try
				{
					// Only the visible plugin is reported, so a hidden panel does not take the
					// connection's status.
					mainConnection.HandlePluginVisibleChanged(this.controlContainer.Visible);
				}
				catch (System.Net.Sockets.SocketException e)
				{
					Trace.WriteLine("VisibleChanged for " + this.Name + ": " + e.ToString());
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Plugin name.</param>
		/// <param name="iplugin">Plugin instance.</param>
		/// <param name="connection">Main connection.</param>
		public PluginWrapper(string name, IPlugin iplugin, ConnectionWrapper connection)
		{
			this.plugin = iplugin;
			this.mainConnection = connection;

			// The plugin must be non-null here, since icon and caption are read from it straight
			// away.
			this.Icon = plugin.GetIcon();
			this.Caption = plugin.GetCaption();
			this.Name = name;
			this.IsConnected = false;

			// The disconnected control is added first and stays in the panel; switching only
			// toggles its visibility and adds or removes the main control.
			this.disconnectedControl = new DisconnectedStateControl(name);
			this.disconnectedControl.Dock = DockStyle.Fill;

			this.mainControl = null;
			this.controlContainer = new Panel();
			this.controlContainer.Dock = DockStyle.Fill;

			// add disconnected control first.
			this.controlContainer.Controls.Add(this.disconnectedControl);
			this.controlContainer.VisibleChanged +=
				new EventHandler(this.controlContainer_VisibleChanged);

			// Attaching happens last, after the container and handler exist, so the plugin is
			// bound to its main connection as soon as it is wrapped.
			this.mainConnection.AttachToPlugin(this);
		}

		/// <summary>
		/// Check if the IConnection attached is disconnected, if so, change this.Control to the
		/// disconnected one.
		/// 
		/// And also refresh the control (call CheckControl on plugin and set visible property correctly).
		///  
		/// </summary>
		public void CheckControl()
		{
			// set new state
			this.IsConnected = this.mainConnection.IsConnected;
			// The cached flag is refreshed from the connection first, so the visibility handler
			// sees the same state the panel now shows.
			if (!IsConnected)
			{
				if (this.mainControl != null)
				{
					// The main control is dropped on disconnect and asked for again from the
					// plugin on the next connected check.
					this.controlContainer.Controls.Remove(this.mainControl);
					this.mainControl = null;
					this.disconnectedControl.Visible = true;
				}
			}
			else
			{
				if (this.mainControl == null)
				{
					// A null control from the plugin leaves the notice showing; the next check
					// will ask again.
					this.mainControl = plugin.GetControl();
					if (this.mainControl != null)
					{
						this.controlContainer.Controls.Add(this.mainControl);
						this.mainControl.Dock = DockStyle.Fill;
						this.disconnectedControl.Visible = false;
					}
				}
				else
					plugin.CheckControl();
			}
		}

		/// <summary>
		/// Returns whether this plugin want a connection.
		/// </summary>
		/// <param name="conn">Connection to be queried.</param>
		/// <returns></returns>
		public bool NeedThisConnection(ConnectionWrapper conn)
		{
			return this.plugin.NeedThisConnection(conn.Name);
		}
	}
}
