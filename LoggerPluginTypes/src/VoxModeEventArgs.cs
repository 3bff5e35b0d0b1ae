using System;

namespace LoggerPluginTypes
{
	/// <summary>
	/// pubVoxModeEvent event arguments class
	/// info about vox mode for single line of single logger
	/// </summary>
	[Serializable]
	public class VoxModeEventArgs
	{
        public int pubChannelNumber; 
        public int pubLineNumber;
        public string pubVoxMode;

		/// <summary>
		/// VoxModeEventArgs
		/// </summary>
		public VoxModeEventArgs()
		{

		}


        /// <summary>
        /// VoxModeEventArgs
        /// </summary>
        public VoxModeEventArgs(int parChannelNumber, int parLineNumber, IReflectionControl parIReflectionControl)
		{
            pubChannelNumber = parChannelNumber;
            pubLineNumber = parLineNumber;

            // The vox mode string is stored exactly as returned. Null or empty values pass through
            // unchanged, so handlers should allow for them.
            pubVoxMode = parIReflectionControl.pubGetVoxMode(pubChannelNumber, pubLineNumber);
		}



	}
}
