namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgChannelInfoEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgChannelInfoEvent(ChannelInfoEventArgs locEvent);
}
