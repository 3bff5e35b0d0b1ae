using System;

namespace LoggerPluginTypes
{
    /// <summary>
    /// pubPurgeLineEvent event arguments class
    /// info about used disk space for single line of single logger
    /// </summary>
    [Serializable]
    public class PurgeLineEventArgs
    {
        /// <summary>
        /// logger channel number
        /// </summary>
        public int pubChannelNumber;
        /// <summary>
        /// channel line number
        /// </summary>
        public int pubLineNumber;

        /// <summary>
        /// used disk space
        /// </summary>
        public int pubUsedDiskSpace;

        /// <summary>
        /// The sender fills the public fields after construction. Until they are set, each stays 0,
        /// so 0 cannot be told apart from "not reported".
        /// </summary>
        public PurgeLineEventArgs() 
        {
            ;
        }

    }
}
