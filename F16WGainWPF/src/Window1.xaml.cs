/*
 * Runs the main window: it lists the attached devices, loads the selected device's per-line gains
 * into 16 LineGain controls, and writes the user's edits back on a BackgroundWorker. Apply
 * snapshots the controls into GainSettings on the UI thread, disables input and starts the worker.
 * The worker re-reads the device, writes only the lines that differ, and reports progress. When it
 * finishes, the controls are re-enabled and the device is read again, so the screen shows what the
 * device now stores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.TextFormatting;
using F16WGainControl;

namespace F16WGainWPF
{
    public partial class Window1 : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Zero-based device index taken from the combo selection; reload, revert and apply all use
        /// it.
        /// </summary>
        private int currentDevice;
        private LineGain [] lineGains;
        private F16WGainControl.CF16WGainControlClass gainControl;
        
        /// <summary>
        /// Entries are named from 1 ("F16W #1") although device indices are zero-based, so entry i
        /// stands for device i. The first device is preselected.
        /// </summary>
        public void RefreshDeviceCombo()
        {
            cmbDevices.Items.Clear();
            for (int i = 0; i < gainControl.GetDeviceCount(); i++)
            {
                cmbDevices.Items.Add("F16W #" + (i + 1).ToString());
            }
            cmbDevices.SelectedIndex = 0;
        }
        
        public Window1()
        {
            InitializeComponent();

            // Must run after InitializeComponent, which assigns the lineGain fields gathered here.
            CreateControlArrays();

            // Background Worker Initialization
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_OnDoWork);
            worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(worker_OnProgressChanged);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_OnRunWorkerCompleted);
            worker.WorkerReportsProgress = true;

            gainControl = new F16WGainControl.CF16WGainControlClass();

            // With no device, the window is disabled and the constructor returns before filling
            // the combo, so no device read is attempted.
            if (gainControl.GetDeviceCount() == 0)
            {
                System.Windows.MessageBox.Show("No devices found!\nCheck if the proper drivers are installed.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                this.IsEnabled = false;
                return;
            }

            RefreshDeviceCombo();
        }

        private void CreateControlArrays()
        {
            lineGains = new LineGain[F16W.LINES] {
                lineGain0,
                lineGain1,
                lineGain2,
                lineGain3, 
                lineGain4,
                lineGain5,
                lineGain6,
                lineGain7,
                lineGain8,
                lineGain9,
                lineGain10,
                lineGain11,
                lineGain12,
                lineGain13,
                lineGain14,
                lineGain15
            };
        }
        
        /// <summary>
        /// Any failure while reading or unpacking the gains, such as a non-array result or a bad
        /// element type, disables the line controls and Apply. The message gives the one-based
        /// device number.
        /// </summary>
        private void ReloadSettings(int deviceIndex) 
        {
            try
            {
                GainSettings gs = new GainSettings(deviceIndex, gainControl.ReadDeviceGains(deviceIndex));
                for (int i = 0; i < F16W.LINES; i++) 
                {
                    lineGains[i].IsEnabled = true;

                    lineGains[i].Gain = gs.gains[i].gain;
                    lineGains[i].ALC = gs.gains[i].alc;
                    lineGains[i].Boost = gs.gains[i].boost;

                    lineGains[i].Line = i + 1;
                    lineGains[i].GlobalLine = gs.gains[i].global_line;
                }

                btnApply.IsEnabled = true;
            }
            catch (System.Exception)
            {
                for (int i = 0; i < F16W.LINES; i++)
                {
                    lineGains[i].IsEnabled = false;
                }

                btnApply.IsEnabled = false;

                System.Windows.MessageBox.Show("Can't read settings from the device #" + (deviceIndex + 1).ToString() + ".\nTry to cycle its power to fix this.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Locks the whole window while the worker runs. This also stops Apply from starting a
        /// second run while one is busy, which RunWorkerAsync would reject with
        /// InvalidOperationException.
        /// </summary>
        private void EnableControls(bool enable)
        {
            for (int i = 0; i < lineGains.Length; i++)
            {
                lineGains[i].IsEnabled = enable;
            }

            cmbDevices.IsEnabled = enable;
            btnApply.IsEnabled = enable;
            btnRevert.IsEnabled = enable;
            btnLog.IsEnabled = enable;
            chkWolfson.IsEnabled = enable;
        }

        private BackgroundWorker worker = new BackgroundWorker();

        /// <summary>
        /// Carries everything the worker needs, captured on the UI thread, so the worker never
        /// reads controls.
        /// </summary>
        private struct WorkerArg
        {
            public GainSettings gainSettings;
            public bool needToSetWolfson;

            public WorkerArg(GainSettings gs, bool needWolfson)
            {
                needToSetWolfson = needWolfson;
                gainSettings = gs;
            }
        }

        private delegate void CommandCounter();
        private delegate void SetGains(int channel, int gain, bool alc, bool boost);
        private delegate void SetWolfson(int channel, int value);
        
        /// <summary>
        /// The GainSettings snapshot and the checkbox state are read here, before the worker
        /// starts, because the worker thread cannot read WPF controls. IsChecked == true maps the
        /// null state to false.
        /// </summary>
        private void StoreSettings() 
        {
            prbOperation.Value = 0;

            EnableControls(false);

            lblOperationStatus.Content = "Updating configuration...";

            worker.RunWorkerAsync(
                new WorkerArg(
                    new GainSettings(currentDevice, lineGains),
                    chkWolfson.IsChecked == true
                    )
                );
        }

        private void btnApply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            StoreSettings();
        }

        private void btnRevert_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReloadSettings(currentDevice);
        }

        private void cmbDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            currentDevice = cmbDevices.SelectedIndex;
            
            ReloadSettings(currentDevice);
        }

        private void chkWolfson_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void worker_OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            prbOperation.Value = e.ProgressPercentage;
        }

        private void worker_OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EnableControls(true);
            prbOperation.Value = 0;
            
            // A read or write that failed on the worker is reported, not shown as complete.
            lblOperationStatus.Content = (e.Error == null) ? "Complete." : "Failed: " + e.Error.Message;

            // Reloading from the device, even after a failure, makes the controls show what the
            // device actually stores rather than what was requested.
            ReloadSettings(currentDevice);
        }

        private void worker_OnDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // When chkWolfson was checked, this list is written unchanged and in this order for
            // each changed line. Its length feeds the progress total.
            int[] registers =
                {
                    591,
                    1045,
                    1673,
                    2072,
                    2581,
                    3072,
                    3594,
                    4096,
                    5128,
                    5887,
                    7656,
                    7935,
                    16696,
                    16911,
                    20480,
                    22532,
                    23184,
                    24064,
                    25091,
                    27712,
                    28737
                };

            // One entry per gain step, indexed directly by the line's gain. A gain outside 0 to 15
            // throws IndexOutOfRangeException and fails the run.
            int[] values_gain =
                {
                    23168,
                    23172,
                    23176,
                    23180,
                    23184,
                    23188,
                    23192,
                    23196,
                    23200,
                    23204,
                    23208,
                    23212,
                    23216,
                    23220,
                    23224,
                    23228
                };

            WorkerArg arg = (WorkerArg)e.Argument;
            GainSettings settings = arg.gainSettings;

            // Query changed lines
            List<int> changed = new List<int>();                // List of changed lines, that are differ from settings stored in device. 
            // Reads the device's current values, so only lines whose gain, ALC or boost differ get
            // written. If nothing changed, no command runs and the zero totalCommands is never
            // divided by.
            GainSettings stored = new GainSettings(settings.deviceIndex,gainControl.ReadDeviceGains(settings.deviceIndex));
            for (int i = 0; i < F16W.LINES; i++)
                if (stored.gains[i] != settings.gains[i]) changed.Add(i);

            int commands = 0;
            // Each changed line costs one channel write plus, when chkWolfson was checked, one
            // write per register entry and three more. For example, 2 changed lines with 21
            // registers give 2 × (1 + 24) = 50 commands.
            int totalCommands = changed.Count * (1 + ((arg.needToSetWolfson)?(registers.Length+3):0));
            
            // The counter is captured by the anonymous delegate. With 50 commands, each step
            // reports commands * 100 / 50, so progress rises in steps of 2 up to 100.
            // ReportProgress delivers the value to worker_OnProgressChanged on the UI thread.
            CommandCounter commandProcessed = delegate()
            {
                commands++;
                worker.ReportProgress(commands * 100 / totalCommands);
            };

            SetGains setGains = delegate(int channel, int gain, bool alc, bool boost)
            {
                // ALC and boost go to the device as 1 or 0.
                gainControl.WriteChannelGain(settings.deviceIndex, channel, gain, (alc == true) ? 1 : 0, (boost == true) ? 1 : 0);
                commandProcessed();
            };

            SetWolfson setWolfson = delegate(int channel, int value)
            {
                gainControl.WriteWolfsonRegister(settings.deviceIndex, channel, value);
                commandProcessed();
            };

            // Lines are written in ascending index order. An exception from any write ends the
            // loop and reaches worker_OnRunWorkerCompleted as e.Error.
            for (int i = 0; i < changed.Count; i++)
            {
                int channel = changed[i];

                setGains(channel, settings.gains[channel].gain, settings.gains[channel].alc, settings.gains[channel].boost);

                if (arg.needToSetWolfson)
                {
                    // For each changed line, the register list is written first, then the ALC
                    // value, then the boost value, and the gain value last.
                    for (int j = 0; j < registers.Length; j++)
                    {
                        setWolfson(channel, registers[j]);
                    }

                    // Now set other stuff, that is a bit "bonus" (like boost, and alc)
                    setWolfson(channel, (settings.gains[channel].alc == true) ? 16696 : 16440);
                    setWolfson(channel, (settings.gains[channel].boost == true) ? 24320 : 24064);

                    // Set channel gain
                    setWolfson(channel, values_gain[settings.gains[channel].gain]);
                }
            }
        }
    }
}
