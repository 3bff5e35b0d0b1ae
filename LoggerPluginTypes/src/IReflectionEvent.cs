namespace LoggerPluginTypes
{
    /// <summary>
    /// A plugin returns this sink from pubGetIReflectionEventInterface. Each method matches the
    /// delegate of the same name in this namespace, so handlers can be wired as delegates. The
    /// argument objects are Serializable snapshots taken when the event was built.
    /// pubLevelArrayEvent alone passes an untyped object, so the receiver must cast it.
    /// </summary>
    public interface IReflectionEvent
    {
        /// <summary>
        /// event will occur when level event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubLevelEvent(LevelEventArgs locEvent);

        /// <summary>
        /// pubLevelArrayEvent
        /// </summary>
        void pubLevelArrayEvent(int parChannelNumber, object parLevelArray);

        /// <summary>
        /// event will occur when triger level event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubTrigerLevelEvent(TrigerLevelEventArgs locEvent);

        /// <summary>
        /// event will occur when vox mode event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubVoxModeEvent(VoxModeEventArgs locEvent);

        /// <summary>
        /// event will occur when channel info event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubChannelInfoEvent(ChannelInfoEventArgs locEvent);

        /// <summary>
        /// event will occur when allocated space event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubAllocatedSpaceEvent(AllocatedSpaceEventArgs locEvent);

        /// <summary>
        /// event will occur when local path event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubLocalPathEvent(LocalPathEventArgs locEvent);

        /// <summary>
        /// event will occur when line name event from driver layer will be detected 
        /// </summary>
        /// <param name="locEvent">event argument class</param>
        void pubLineNameEvent(LineNameEventArgs locEvent);
    }
}
