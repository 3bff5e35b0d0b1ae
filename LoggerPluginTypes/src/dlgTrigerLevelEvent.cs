namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgTrigerLevelEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgTrigerLevelEvent(TrigerLevelEventArgs locEvent);
}
