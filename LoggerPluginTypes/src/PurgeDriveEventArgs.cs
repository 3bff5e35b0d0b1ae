using System;

namespace LoggerPluginTypes
{
    /// <summary>
    /// pubPurgeDriveEvent event arguments class
    /// info about used and free space of purge drive
    /// </summary>
    [Serializable]
    public class PurgeDriveEventArgs
    {
        /// <summary>
        /// The sender assigns every field after construction. Until then pubDrive stays null and
        /// the numeric fields stay 0.
        /// </summary>
        public string pubDrive;
        public int pubChannelNumber;
        public int pubUsedDiskSpace;
        public int pubFreeDiskSpace;

        /// <summary>
        /// PurgeDriveEventArgs
        /// </summary>
        public PurgeDriveEventArgs() 
        {
            ;
        }

    }
}
