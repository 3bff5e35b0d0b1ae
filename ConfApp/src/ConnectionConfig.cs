/*
 * Builds the dialog in code from the current host of the settings and lets the user edit copies of
 * that host and its present plug-ins. Selecting a node makes prvAfterSelect fill the fields from
 * that node's copy, and each edit makes prvEdited write the fields back into the same copy. On OK,
 * prvOK_Click asks every copy, through pubIsChanged, whether it differs from the values it was
 * copied with. Cancel closes with pubOK still false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfApp
{
	/// <summary>
	/// File > Connections...: edits the current host's address and each present plug-in's port and
	/// enable. The tree's node 0 is the host (a HostInfo copy in its Tag), its children are the
	/// plug-ins (PluginInfo copies); the settings themselves are left alone, FormMain takes the
	/// edited copies when pubOK and pubWasChanged are set.
	/// </summary>
	public class ConnectionConfig : Form
	{
		public bool pubOK = false;
		public bool pubWasChanged = false;
		public TreeView pubPluginTreeView;

		private TextBox prvAddressText;
		private TextBox prvPortText;
		private CheckBox prvEnableCheck;
		/// <summary>
		/// This is true while prvAfterSelect fills the fields. Without it, the first assignment
		/// would raise prvEdited with the new node already selected, and the previous node's port
		/// and enable text would be written into the new plug-in's copy.
		/// </summary>
		private bool prvShowing = false;

		public ConnectionConfig(ConfAppSettings parSettings)
		{
			// pubFindHost adds the current host to the settings when it is missing, so node 0
			// always exists. A newly added host has no plug-ins, so only its node is shown.
			HostInfo locHost = (HostInfo)parSettings.pubHostsInfo[parSettings.pubFindHost()];
			pubPluginTreeView = new TreeView();
			pubPluginTreeView.HideSelection = false;
			pubPluginTreeView.SetBounds(10, 10, 200, 200);
			TreeNode locHostNode = new TreeNode(locHost.pubAddress);
			locHostNode.Tag = new HostInfo(locHost);
			foreach(PluginInfo locPlugin in locHost.pubPluginsInfo)
			{
				if(locPlugin.prvPresent)
				{
					TreeNode locPluginNode = new TreeNode(locPlugin.pubName);
					// The copy carries the name, port, enable and presence, and it records port
					// and enable as its baseline for pubIsChanged.
					locPluginNode.Tag = new PluginInfo(locPlugin);
					locHostNode.Nodes.Add(locPluginNode);
				}
			}
			pubPluginTreeView.Nodes.Add(locHostNode);
			locHostNode.Expand();
			pubPluginTreeView.AfterSelect += new TreeViewEventHandler(prvAfterSelect);

			prvAddressText = prvAddField("Host address:", 10);
			prvPortText = prvAddField("Port (empty: default):", 60);
			prvEnableCheck = new CheckBox();
			prvEnableCheck.Text = "Enable";
			prvEnableCheck.SetBounds(220, 110, 200, 24);
			Controls.Add(prvEnableCheck);
			prvAddressText.TextChanged += new System.EventHandler(prvEdited);
			prvPortText.TextChanged += new System.EventHandler(prvEdited);
			prvEnableCheck.CheckedChanged += new System.EventHandler(prvEdited);

			Button locOK = new Button();
			locOK.Text = "OK";
			locOK.SetBounds(250, 190, 80, 24);
			locOK.Click += new System.EventHandler(prvOK_Click);
			Button locCancel = new Button();
			locCancel.Text = "Cancel";
			locCancel.SetBounds(340, 190, 80, 24);
			locCancel.DialogResult = DialogResult.Cancel;
			Controls.Add(pubPluginTreeView);
			Controls.Add(locOK);
			Controls.Add(locCancel);
			AcceptButton = locOK;
			CancelButton = locCancel;
			Text = "Connections";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(430, 220);
			pubPluginTreeView.SelectedNode = locHostNode;
			// Called directly so the fields show the host's address when the dialog opens. A
			// second call through AfterSelect would only fill the same values again.
			prvAfterSelect(null, null);
		}

		private TextBox prvAddField(string parCaption, int parTop)
		{
			Label locLabel = new Label();
			locLabel.Text = parCaption;
			locLabel.SetBounds(220, parTop, 200, 20);
			TextBox locText = new TextBox();
			locText.SetBounds(220, parTop + 22, 200, 20);
			Controls.Add(locLabel);
			Controls.Add(locText);
			return locText;
		}

		/// <summary>
		/// Shows the chosen node's values: the address for the host, port and enable for a plug-in.
		/// </summary>
		private void prvAfterSelect(object sender, TreeViewEventArgs e)
		{
			object locTag = pubPluginTreeView.SelectedNode == null ? null : pubPluginTreeView.SelectedNode.Tag;
			HostInfo locHost = locTag as HostInfo;
			PluginInfo locPlugin = locTag as PluginInfo;
			prvShowing = true;
			prvAddressText.Enabled = locHost != null;
			prvAddressText.Text = locHost != null ? locHost.pubAddress : "";
			prvPortText.Enabled = prvEnableCheck.Enabled = locPlugin != null;
			// A null port, meaning the connection's default, is shown as an empty field.
			prvPortText.Text = locPlugin != null && locPlugin.pubPort != null ? locPlugin.pubPort : "";
			prvEnableCheck.Checked = locPlugin != null && locPlugin.pubEnable;
			prvShowing = false;
		}

		/// <summary>
		/// Writes an edit into the chosen node's copy.
		/// </summary>
		private void prvEdited(object sender, System.EventArgs e)
		{
			if(prvShowing || pubPluginTreeView.SelectedNode == null)
				return;
			HostInfo locHost = pubPluginTreeView.SelectedNode.Tag as HostInfo;
			PluginInfo locPlugin = pubPluginTreeView.SelectedNode.Tag as PluginInfo;
			if(locHost != null)
			{
				locHost.pubAddress = prvAddressText.Text;
				// The node's caption follows the edited address.
				pubPluginTreeView.SelectedNode.Text = locHost.pubAddress;
			}
			if(locPlugin != null)
			{
				// An empty field is stored as null. A plug-in copied with a null port therefore
				// goes null, then "", then null, and its pubIsChanged stays false.
				locPlugin.pubPort = prvPortText.Text == "" ? null : prvPortText.Text;
				locPlugin.pubEnable = prvEnableCheck.Checked;
			}
		}

		private void prvOK_Click(object sender, System.EventArgs e)
		{
			TreeNode locHostNode = pubPluginTreeView.Nodes[0];
			// The flag compares each copy with its own baseline. A value edited and then typed
			// back counts as unchanged, so FormMain takes nothing.
			pubWasChanged = ((HostInfo)locHostNode.Tag).pubIsChanged();
			foreach(TreeNode locPluginNode in locHostNode.Nodes)
			{
				if(((PluginInfo)locPluginNode.Tag).pubIsChanged())
					pubWasChanged = true;
			}
			pubOK = true;
			Close();
		}
	}
}
