/*
 * Holds one snapshot of a device's per-line gain settings. It can be built from the
 * two-dimensional array that the gain control returns, or from the 16 on-screen LineGain controls.
 * Both sources fill the same Gain array, so the window can compare what the device stores with
 * what the user set, line by line.
 */
using System;
using System.Windows;
using System.Windows.Controls;                         
using System.Windows.Markup;                           

namespace F16WGainWPF
{
    class GainSettings
    {
        public struct Gain
        {
            public int gain;
            public bool alc;
            public bool boost;
            public uint global_line;

            /// <summary>
            /// Equality compares only gain, ALC and boost, and ignores global_line. Two lines that
            /// differ only in global_line count as equal, so the worker does not rewrite them.
            /// </summary>
            public static bool operator ==(Gain a, Gain b)
            {
                return (a.gain == b.gain && a.boost == b.boost && a.alc == b.alc);
            }
            
            public static bool operator !=(Gain a, Gain b)
            {
                return !(a == b);
            }

            public Gain(int gain, bool alc, bool boost, uint global_line)
            {
                this.gain = gain;
                this.alc = alc;
                this.boost = boost;
                this.global_line = global_line;
            }
        }

        public GainSettings.Gain[] gains;
        public int deviceIndex;

        /// <summary>
        /// Constructs settings structure from received from the device array
        /// </summary>
        /// <param name="device_idx">Device index</param>
        /// <param name="comretval">COM call returned array of gains</param>
        /// <exception cref="System.Exception">Thrown when can't parse retval</exception>
        public GainSettings(int device_idx, object comretval)
        {
            deviceIndex = device_idx;

            // Anything that is not an Array, including null, leaves gain_values null and raises
            // the exception below.
            Array gain_values = comretval as System.Array;
            
            if (gain_values == null) throw (new Exception("Can't read gains")); 

            gains = new GainSettings.Gain[F16W.LINES];

            // The array must have one row per line, with columns 0 to 3 holding gain, ALC, boost
            // and global line. Each element must be a boxed uint, because the unboxing casts throw
            // InvalidCastException otherwise. Fewer than 16 rows or 4 columns makes GetValue
            // throw. ALC and boost are true only for exactly 1.
            for (int i = 0; i < F16W.LINES; i++)
            {
                gains[i] = new GainSettings.Gain
                    (
                    (int)(uint)gain_values.GetValue(i, 0),
                    ((uint)gain_values.GetValue(i, 1) == 1),
                    ((uint)gain_values.GetValue(i, 2) == 1),
                    (uint)gain_values.GetValue(i, 3)
                    );
            }
        }

        /// <summary>
        /// Reads the current state of each control, so controls needs at least 16 entries. It must
        /// run on the UI thread, as StoreSettings does, because WPF controls throw when read from
        /// another thread.
        /// </summary>
        public GainSettings(int device_idx, LineGain[] controls)
        {
            deviceIndex = device_idx;
            gains = new GainSettings.Gain[F16W.LINES];

            for (int i = 0; i < F16W.LINES; i++)
            {
                gains[i] = new GainSettings.Gain(
                    controls[i].Gain,
                    controls[i].ALC,
                    controls[i].Boost,
                    controls[i].GlobalLine
                    );
            }
        }
    }
}
