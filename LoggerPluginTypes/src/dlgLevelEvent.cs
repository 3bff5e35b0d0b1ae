namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgLevelEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgLevelEvent(LevelEventArgs locEvent);
}
