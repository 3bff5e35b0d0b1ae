namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgLineNameEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgLineNameEvent(LineNameEventArgs locEvent);
}
