using System;

namespace LoggerPluginTypes
{
	/// <summary>
	/// AllocatedSpaceEventArgs event arguments class
	/// info about allocated space for single channel of single logger
	/// </summary>
	[Serializable]
	public class AllocatedSpaceEventArgs
	{
        public int pubChannelNumber;
        public double pubAllocatedSpace;
        public sbyte pubDiskLatter;

		/// <summary>
		/// AllocatedSpaceEventArgs
		/// </summary>
		public AllocatedSpaceEventArgs()
		{

		}


		/// <summary>
		/// AllocatedSpaceEventArgs
		/// </summary>
        public AllocatedSpaceEventArgs(int parChannelNumber, IReflectionControl parIReflectionControl)
		{
            pubChannelNumber = parChannelNumber;

            pubAllocatedSpace = parIReflectionControl.pubGetAllocatedSpace(pubChannelNumber);
            // The drive letter is kept as a signed byte character code. Cast it to char to display
            // it, since printing the sbyte shows a number, not a letter.
            pubDiskLatter = parIReflectionControl.pubGetDriveLetter(pubChannelNumber);
		}




	}
}
