namespace LoggerPluginTypes
{
    /// <summary>
    /// This is the callback sink for purge notifications. Each argument object is marked
    /// Serializable, so it can cross an application domain or remoting boundary.
    /// </summary>
    public interface IPurgeEvent
    {
        /// <summary>
        /// event occurs when purge state updated
        /// </summary>
        /// <param name="locEvent">event arguments class</param>
        void pubPurgeEvent(PurgeEventArgs locEvent);

        /// <summary>
        /// event occurs when purge line state updated
        /// </summary>
        /// <param name="locEvent">event arguments class</param>
        void pubPurgeLineEvent(PurgeLineEventArgs locEvent);

        /// <summary>
        /// event occurs when purge drive state updated
        /// </summary>
        /// <param name="locEvent">event arguments class</param>
        void pubPurgeDriveEvent(PurgeDriveEventArgs locEvent);
    }
}
