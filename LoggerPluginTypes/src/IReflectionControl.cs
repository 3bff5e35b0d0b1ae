namespace LoggerPluginTypes
{
    /// <summary>
    /// IReflectionControl interface
    /// </summary>
    public interface IReflectionControl
    {
        /// <summary>
        /// The event argument constructors in this namespace call the getters below with the
        /// channel and line they are given. Any implementation must answer those calls for every
        /// valid channel and line pair. Otherwise constructing the event fails before it is raised.
        /// </summary>
        void pubStartMonitoring();

        void pubStopMonitoring();
   
        /// <param name="ChannelNumber">logger channel number</param> 
        /// <param name="LineNumber">channel line number</param>
        /// <returns>record level</returns>
        int pubGetLevel(int ChannelNumber,int LineNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <param name="LineNumber">channel line number</param>
        /// <returns>record level in dBm</returns>
        double pubGetdBmLevel(int ChannelNumber, int LineNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <param name="LineNumber">channel line number</param>
        /// <returns>line triger level</returns>
        int pubGetTrigerLevel(int ChannelNumber,int LineNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <param name="LineNumber">channel line number</param>
        /// <returns>line vox mode</returns>
        string pubGetVoxMode(int ChannelNumber,int LineNumber);      

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <param name="LineNumber">channel line number</param>
        /// <returns> line record state - on/off </returns>
        int pubGetEnableRecord(int ChannelNumber,int LineNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <returns> channel info </returns>
        string pubGetChannelInfo(int ChannelNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <returns> channel allocated space </returns>
        double pubGetAllocatedSpace(int ChannelNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <returns> channel drive letter </returns>
        sbyte pubGetDriveLetter(int ChannelNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <returns> channel local path </returns>
        string pubGetLocalPath(int ChannelNumber);

        /// <param name="ChannelNumber">logger channel number</param> 
        /// <param name="LineNumber">channel line number</param>
        /// <returns> line name </returns>
        string pubGetLineName(int ChannelNumber, int LineNumber);
    }
}
