namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgVoxModeEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgVoxModeEvent(VoxModeEventArgs locEvent);
}
