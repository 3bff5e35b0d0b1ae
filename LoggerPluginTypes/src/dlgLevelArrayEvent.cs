namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgLevelArrayEvent delegate
    /// </summary>
    /// <param name="parChannelNumber">logger channel number</param>
    /// <param name="parLevelArray">event parameters</param>
    public delegate void dlgLevelArrayEvent(int parChannelNumber, object parLevelArray);
}
