using System.Drawing;
using System.Windows.Forms;

namespace ConfApp
{
	/// <summary>
	/// The splash window shown while FormMain loads and connects the plug-ins; FormMain closes it.
	/// </summary>
	public class StartWindow : Form
	{
		public StartWindow()
		{
			Label locLabel = new Label();
			locLabel.Dock = DockStyle.Fill;
			locLabel.TextAlign = ContentAlignment.MiddleCenter;
			locLabel.Font = new Font(Font.FontFamily, 12, FontStyle.Bold);
			locLabel.Text = "WELLAVEX Logger Integration Utility\n\nLoading plug-ins...";
			Controls.Add(locLabel);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 160);
		}
	}
}
