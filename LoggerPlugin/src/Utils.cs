/*
 * Converts line recording-mode names between long forms and three-letter codes, in both
 * directions.
 */
using System;

namespace LoggerPlugin
{
    static class Utils
    {
        /// <summary>
        /// The match ignores case and accepts either the long or the short form. "Continuous" and
        /// "cnt" both give "CNT", and any unknown text gives "???". mode must not be null.
        /// </summary>
        public static String CollapseLineRecordingMode(String mode)
        {
            String lower = mode.ToLower();
            if (lower == "continuous" || lower == "cnt")
                return "CNT";
            else if (lower == "vox")
                return "VOX";
            else if (lower == "off" || lower == "disable")
                return "OFF";
            else if (lower == "loopstart" || lower == "lps")
                return "LPS";
            else if (lower == "external" || lower == "ext")
                return "EXT";
            else if (lower == "complex" || lower == "cmp")
                return "CMP";
            else if (lower == "not available" || lower == "n/a")
                return "N/A";
            else
                return "???";
        }

        /// <summary>
        /// "OFF" expands to "disable", so "off" → "OFF" → "disable". A null input gives an empty
        /// string, while an unknown code gives null.
        /// </summary>
        public static String ExpandLineRecordingMode(String shortname)
        {
            if (shortname == null)
                return ("");
            String upper=shortname.ToUpper();
            if (upper == "CNT")
                return "continuous";
            else if (upper == "VOX")
                return "vox";
            else if (upper == "OFF")
                return "disable";
            else if (upper == "LPS")
                return "loopstart";
            else if (upper == "EXT")
                return "external";
            else if (upper == "CMP")
                return "complex";
            else if (upper == "N/A")
                return "not available";
            return null;
        }
    }
}
