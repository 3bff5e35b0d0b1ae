using System;

namespace LoggerPluginTypes
{
    /// <summary>
    /// pubPurgeEvent event arguments class
    /// info about purge state
    /// </summary>
    [Serializable]
    public class PurgeEventArgs
    {
        /// <summary>
        /// This defaults to false until the sender sets it, so an unset event reads as "no purge".
        /// </summary>
        public bool pubPurge;

        /// <summary>
        /// PurgeEventArgs
        /// </summary>
        public PurgeEventArgs() 
        {
            ;
        }
    }
}
