namespace LoggerPluginTypes
{
    /// <summary>
    /// dlgAllocatedSpaceEvent delegate
    /// </summary>
    /// <param name="locEvent">event parameters</param>
    public delegate void dlgAllocatedSpaceEvent(AllocatedSpaceEventArgs locEvent);
}
