using System;

namespace LoggerPluginTypes
{
    /// <summary>
    /// pubLevelEvent event arguments class
    /// info about records level for single line of single logger
    /// </summary>
	[Serializable]
	public class LevelEventArgs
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
        /// record level
        /// </summary>
        public int pubLevel;
        /// <summary>
        /// record level in dBm
        /// </summary>
        public double pubDBmLevel;
        /// <summary>
        /// enable recording flag
        /// </summary>
        public int pubEnableRecord;

		/// <summary>
		/// LevelEventArgs
		/// </summary>
		public LevelEventArgs()
		{

		}

		/// <summary>
		/// LevelEventArgs
		/// </summary>
        /// <param name="parChannelNumber">logger channel number</param>
        /// <param name="parLineNumber">channel line number</param>
        /// <param name="parIReflectionControl">IReflectionControl interface reference</param>
		public LevelEventArgs(int parChannelNumber , int parLineNumber , IReflectionControl parIReflectionControl)
		{
            // Channel and line are stored first because the getters below are called with this
            // same pair. The event holds a snapshot taken when it is constructed, not a live view.
            pubChannelNumber = parChannelNumber; 
            pubLineNumber = parLineNumber;

            // The interface reference is used without a null check, so passing null throws
            // NullReferenceException here.
            pubLevel = parIReflectionControl.pubGetLevel(pubChannelNumber, pubLineNumber);
            pubDBmLevel = parIReflectionControl.pubGetdBmLevel(pubChannelNumber, pubLineNumber);
            pubEnableRecord = parIReflectionControl.pubGetEnableRecord(pubChannelNumber, pubLineNumber);
		}


	}
}
