namespace CSharpUtils
{
    /// <summary>
    /// Provides a factory for creating the callback scheduler the clients would use.
    /// </summary>
    public class CallbackSchedulerFactory
    {
        /// <summary>
        /// Each call returns a new CallbackDeadlineScheduler instance, so callers do not share
        /// scheduler state.
        /// </summary>
        public static ICallbackScheduler createDefault()
        {
            return new CallbackDeadlineScheduler();
        }
    }
}
