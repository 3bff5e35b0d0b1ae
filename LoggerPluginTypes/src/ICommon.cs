namespace LoggerPluginTypes
{
    /// <summary>
    /// ICommon interface
    /// </summary>
    public interface ICommon
    {
        /// <summary>
        /// Returns total number of lines that exist in system
        /// </summary>
        int pubGetWholeLinesNumber();
        /// <summary>
        /// Returns number of lines of channel
        /// </summary>
        int pubGetLinesNumber(int locChannelsNumber);
        /// <summary>
        /// Returns total number of channels that exist in system
        /// </summary>
        int pubGetChannelsNumber();

        /// <summary>
        /// Returns logger vu meter minimal level
        /// </summary>
        float pubGetVuLevelMin();

        /// <summary>
        /// Returns logger vu meter level range
        /// </summary>
        float pubGetVuLevelRange();

        /// <summary>
        /// Returns logger vu meter level up to which vu meter is green
        /// </summary>
        float pubGetGreenVuLevel();

        /// <summary>
        /// Returns logger vu meter level up to which vu meter is yellow
        /// </summary>
        float pubGetYellowVuLevel();

        /// <summary>
        /// Returns logger vu display precision
        /// </summary>
        string pubGetVuLevelPrecision();

        /// <summary>
        /// Returns application version
        /// </summary>
        string pubGetAppVersion();
        /// <summary>
        /// Returns component version
        /// </summary>
        string pubGetCmpVersion();
        /// <summary>
        /// Returns driver version
        /// </summary>
        string pubGetDrvVersion();
        /// <summary>
        /// Returns firmware version
        /// </summary>
        string pubGetFrmVersion();
        /// <summary>
        /// Returns hardware version
        /// </summary>
        string pubGetHrdVersion();

        /// <summary>
        /// Returns logger model type
        /// </summary>
        string pubGetLoggerModel();

        /// <summary>
        /// Returns logger state of channel
        /// </summary>
        int pubGetLoggerState(int channelNumber);
       
        /// <summary>
        /// Returns number of devices connected to logger
        /// </summary>
        int pubGetDevicesNumber();


    }
}
