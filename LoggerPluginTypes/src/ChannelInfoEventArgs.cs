using System;

namespace LoggerPluginTypes
{
	/// <summary>
	/// ChannelInfoEventArgs event arguments class
	/// info about single channel of single logger
	/// </summary>
	[Serializable]
	public class ChannelInfoEventArgs
	{
        public int pubChannelNumber;
        public string pubChannelInfo;

		/// <summary>
		/// ChannelInfoEventArgs
		/// </summary>
		public ChannelInfoEventArgs()
		{

		}


        /// <summary>
        /// ChannelInfoEventArgs
        /// </summary>
        public ChannelInfoEventArgs(int parChannelNumber, IReflectionControl parIReflectionControl)
		{
            // The channel info text is read once from the interface. Only the channel number is
            // needed because this event describes a whole channel, not a line.
            pubChannelNumber = parChannelNumber;
            pubChannelInfo = parIReflectionControl.pubGetChannelInfo(pubChannelNumber);
		}


	}
}
