/*
 * Builds the About dialog in code: a centred title with the executing assembly's version, a list
 * of the caller's lines, and an OK button that closes with DialogResult.OK.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ConfApp
{
	/// <summary>
	/// Help > About: the program's version and one line per plug-in (name and version).
	/// </summary>
	public class FormAbout : Form
	{
		public FormAbout(string[] parLines)
		{
			Label locLabel = new Label();
			locLabel.Dock = DockStyle.Top;
			locLabel.Height = 40;
			locLabel.TextAlign = ContentAlignment.MiddleCenter;
			locLabel.Text = "WELLAVEX Logger Integration Utility " + Assembly.GetExecutingAssembly().GetName().Version;
			ListBox locList = new ListBox();
			locList.Dock = DockStyle.Fill;
			locList.Items.AddRange(parLines);
			Button locOK = new Button();
			locOK.Text = "OK";
			locOK.Dock = DockStyle.Bottom;
			locOK.DialogResult = DialogResult.OK;
			// The list is added first because WinForms docks the last-added controls first. The
			// Fill list then takes the space left between the top label and the bottom button.
			Controls.Add(locList);
			Controls.Add(locLabel);
			Controls.Add(locOK);
			AcceptButton = locOK;
			Text = "About WELLAVEX Logger Integration Utility";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 200);
		}
	}
}
