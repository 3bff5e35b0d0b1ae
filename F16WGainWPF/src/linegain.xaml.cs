/*
 * Per-line editor that pairs a gain slider with ALC and Boost checkboxes, plus labels for the line
 * name and the displayed gain. Its properties let the window load and read values directly. Both
 * the property setters and user edits raise change events. Checking ALC disables the slider.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace F16WGainWPF
{    
	#region "LineGain"
	public partial class LineGain : System.Windows.Controls.UserControl , System.Windows.Markup.IComponentConnector
	{
        public delegate void RevertSettingsDelegate(object sender);
        public event RevertSettingsDelegate RevertSettings;

        public delegate void ApplySettingsDelegate(object sender);
        public event ApplySettingsDelegate ApplySettings;

        public delegate void GainChangedDelegate(object sender, int value);
        public event GainChangedDelegate GainChanged;

        public delegate void ALCChangedDelegate(object sender, bool value);
        public event ALCChangedDelegate ALCChanged;

        public delegate void BoostChangedDelegate(object sender, bool value);
        public event BoostChangedDelegate BoostChanged;

        /// <summary>
        /// One-based position shown in the label, set by the window.
        /// </summary>
        private int line;
        private uint global_line;

        public LineGain() {
            InitializeComponent();

            Gain = 0;
            Boost = false;
            ALC = false;
        }
        
        /// <summary>
        /// Maps slider steps to 3-unit steps, with step 4 at zero: 0 gives -12, 4 gives 0 and 6
        /// gives +6.
        /// </summary>
        private int CalcGainBySlider(int sliderValue) {
            return sliderValue * 3 - 12;
        }
        
        private void AdjustGainValueLabel(int value) {
            // The format puts a sign on nonzero values, such as +6 and -12, and shows plain 0. The
            // null check allows calls before lblGainValue has been assigned.
            if (lblGainValue != null) lblGainValue.Content = CalcGainBySlider(value).ToString("+#;-#;0") + " dBm";
        }
        
        private void AdjustLineNameLabel() {
            lblLineName.Content = line.ToString() + " [" + global_line.ToString() + "]";
        }
        
        public int Line {
            get {
                return line;
            }
            set {
                line = value;
                AdjustLineNameLabel();
            }
        }
        
        public uint GlobalLine {
            get {
                return global_line;
            }
            set {
                global_line = value;
                AdjustLineNameLabel();
            }
        }
        
        public int Gain {
            get {
                // The slider's double value is truncated to int.
                return (int)sliGain.Value;
            }
            set {
                // Raises GainChanged as well as updating the label, so code that sets Gain
                // notifies listeners the same way a user drag does.
                sliGain.Value = value;
                AdjustGainValueLabel(value);
                if (GainChanged != null) GainChanged(this, value);
            }
        }
        
        public bool ALC {
            get {
                // IsChecked is nullable; the null state reads as false.
                return chkALC.IsChecked is bool && ((bool)chkALC.IsChecked == true);
            }
            set {
                chkALC.IsChecked = value;
                if (ALCChanged != null) ALCChanged(this, value);
            }
        }
        
        public bool Boost {
            get {
                return chkBoost.IsChecked is bool && ((bool)chkBoost.IsChecked == true);
            }
            set {
                chkBoost.IsChecked = value;
                if (BoostChanged != null) BoostChanged(this, value);
            }
        }

        private void chkALC_Checked(object sender, RoutedEventArgs e)
        {
            // Reads IsChecked instead of assuming the box is checked, so the result is right for
            // both checking and unchecking. While ALC is on, the gain slider and its label are
            // disabled.
            bool enabled = chkALC.IsChecked is bool && ((bool)chkALC.IsChecked == true);
            sliGain.IsEnabled = lblGainValue.IsEnabled = !enabled;
            if (ALCChanged != null) ALCChanged(this, enabled);
        }

        private void chkBoost_Checked(object sender, RoutedEventArgs e)
        {
             if (BoostChanged != null) BoostChanged(this, chkBoost.IsChecked is bool && ((bool)chkBoost.IsChecked == true));
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            if (ApplySettings != null) ApplySettings(this);
        }

        private void Revert_Click(object sender, RoutedEventArgs e)
        {
            if (RevertSettings != null) RevertSettings(this);
        }

        private void sliGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps the label in step with dragging and reports the truncated slider value.
            AdjustGainValueLabel((int)sliGain.Value);
            if (GainChanged != null) GainChanged(this, (int)sliGain.Value);
        }

    }
	#endregion    
  
}
