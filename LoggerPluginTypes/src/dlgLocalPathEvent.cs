namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgLocalPathEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgLocalPathEvent(LocalPathEventArgs locEvent);
}
