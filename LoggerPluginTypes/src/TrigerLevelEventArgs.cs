using System;

namespace LoggerPluginTypes
{
    /// <summary>
    /// TrigerLevelEventArgs event arguments class
    /// info about triger level for single line of single logger
    /// </summary>
	[Serializable]
	public class TrigerLevelEventArgs
	{
        /// <summary>
        /// logger channel number
        /// </summary>
        public int pubChannelNumber;
        /// <summary>
        /// logger line number
        /// </summary>
        public int pubLineNumber;

        /// <summary>
        /// triger level
        /// </summary>
        public int pubTrigerLevel;

        /// <summary>
        /// TrigerLevelEventArgs
        /// </summary>
		public TrigerLevelEventArgs()
		{

		}


		/// <summary>
		/// TrigerLevelEventArgs
		/// </summary>
        /// <param name="parChannelNumber">logger channel number</param>
        /// <param name="parLineNumber">logger line number</param>
        /// <param name="parIReflectionControl">IReflectionControl interface reference</param>

        public TrigerLevelEventArgs(int parChannelNumber, int parLineNumber, IReflectionControl parIReflectionControl)
		{

            // The pair is copied before the query so the getter below reads the same channel and
            // line the event reports.
            pubChannelNumber = parChannelNumber;
            pubLineNumber = parLineNumber;

            // The trigger level is read once, at construction. A later change on the logger needs
            // a new event object, because this field is never refreshed.
            pubTrigerLevel = parIReflectionControl.pubGetTrigerLevel(pubChannelNumber, pubLineNumber);
		}



	}
}
