/*
 * Converts line-mode names between the full names stored in configuration and the three-letter
 * codes shown on the meters.
 */
using System;

namespace PurgePlugin
{
    static class Utils
    {
        /// <summary>
        /// Case-insensitive; accepts either the full name or the code and returns the upper-case
        /// code, e.g. "Continuous" gives "CNT". Null or an unknown name gives an empty string.
        /// </summary>
        public static String CollapseLineMode(String fullname)
        {
            if (fullname == null)
                return "";
            String mode = fullname.ToLower();
            if (mode == "continuous" || mode == "cnt")
                return "CNT";
            if (mode == "vox")
                return "VOX";
            if (mode == "off" || mode == "disable")
                return "OFF";
            if (mode == "loopstart" || mode == "lps")
                return "LPS";
            if (mode == "external" || mode == "ext")
                return "EXT";
            if (mode == "complex" || mode == "cmp")
                return "CMP";
            if (mode == "not available" || mode == "n/a")
                return "N/A";
            return "";
        }
        /// <summary>
        /// Case-insensitive inverse of CollapseLineMode. "OFF" expands to "disable", even though
        /// "off" also collapses to "OFF". Null gives an empty string, but an unknown code gives
        /// null.
        /// </summary>
        public static String ExpandLineMode(String shortname)
        {
            if (shortname == null)
                return "";
            String s = shortname.ToUpper();
            if (s == "CNT")
                return "continuous";
            if (s == "VOX")
                return "vox";
            if (s == "OFF")
                return "disable";
            if (s == "LPS")
                return "loopstart";
            if (s == "EXT")
                return "external";
            if (s == "CMP")
                return "complex";
            if (s == "N/A")
                return "not available";
            return null;
        }
    }
}
