using System;

namespace LoggerPluginTypes
{
	/// <summary>
	/// LineNameEventArgs event arguments class
	/// info about line name for single line of single logger
	/// </summary>
	[Serializable]
	public class LineNameEventArgs
	{
        public int pubChannelNumber;
        public int pubLineNumber;

        public string pubLineName;

		/// <summary>
		/// LineNameEventArgs
		/// </summary>
		public LineNameEventArgs()
		{

		}

		/// <summary>
		/// LineNameEventArgs
		/// </summary>
        public LineNameEventArgs(int parChannelNumber, int parLineNumber, IReflectionControl parIReflectionControl)
		{

            pubChannelNumber = parChannelNumber;
            pubLineNumber = parLineNumber;

            // The line name is stored exactly as returned. A null reference passed as the
            // interface throws here, before the event can be raised.
            pubLineName = parIReflectionControl.pubGetLineName(pubChannelNumber, pubLineNumber);
		}



	}
}
