/*
 * Lets the user pick a file in a Windows Forms save dialog and passes its path to the gain control
 * as the serial log target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;
using F16WGainControl;

using System.Windows.Forms; 

namespace F16WGainWPF
{
    public partial class Window1 : System.Windows.Window , System.Windows.Markup.IComponentConnector
    {
        private void btnLog_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Log files (*.log)|*.log|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            sfd.FilterIndex = 0;
            sfd.RestoreDirectory = true;

            // Cancelling leaves the log setting untouched. RestoreDirectory puts the process's
            // working directory back after the dialog closes.
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // SetSerialLog takes the path by ref, hence the local copy
                string path = sfd.FileName;
                gainControl.SetSerialLog(ref path);
            }
        }
    }
}
