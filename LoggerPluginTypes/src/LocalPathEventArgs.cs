using System;

namespace LoggerPluginTypes
{
	/// <summary>
	/// LocalPathEventArgs event arguments class
	/// info about local path for single channel of single logger
	/// </summary>
	[Serializable]
	public class LocalPathEventArgs
	{
        public int pubChannelNumber;
        public string pubLocalPath;

		/// <summary>
		/// LocalPathEventArgs
		/// </summary>
		public LocalPathEventArgs()
		{

		}


		/// <summary>
		/// LocalPathEventArgs
		/// </summary>
        public LocalPathEventArgs(int parChannelNumber, IReflectionControl parIReflectionControl)
		{
            pubChannelNumber = parChannelNumber;

            // The path string is stored exactly as returned. It is a snapshot of the channel's
            // local path when the event is built.
            pubLocalPath = parIReflectionControl.pubGetLocalPath(pubChannelNumber);
		}

    }
}
