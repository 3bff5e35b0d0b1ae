/*
 * Runs the logger on the server side and republishes its events to remote clients.
 * LoggerServerHandler creates the logger, hooks its eight callbacks and raises its own events
 * through a scheduler. LoggerReflection is the object clients reach. Its pubStartMonitoring
 * subscribes its relay methods to the handler's events, and each relay passes the event on to that
 * object's own clients. The two share the static pubLoggerServerHandler: LoggerReflection's
 * getters and monitoring calls read it, so a handler must be constructed first, and pubStartServer
 * must run before events flow.
 */
using System;
using CSharpUtils;
using LoggerPluginTypes;
using LoggerServer;

namespace LoggerPluginConnection
{

    /// <summary>
    /// Server side of the logger: creates the logger by its ProgId, hooks its events and relays
    /// them as event-args objects to the subscribers through a callback scheduler, so a slow or
    /// dead subscriber does not hold up the logger.
    /// </summary>
    public class LoggerServerHandler
    {
        #region Singleton

        /// <summary>
        /// Static instance that LoggerReflection reads on every call; the last constructed handler
        /// is the one served.
        /// </summary>
        public static LoggerServerHandler pubLoggerServerHandler;

        #endregion Singleton

        #region Events

        /// <summary>
        /// Subscribers are the relay methods of LoggerReflection instances, added by their
        /// pubStartMonitoring. A subscriber that throws while being delivered to is removed from
        /// these events.
        /// </summary>
        public event LoggerPluginTypes.dlgLevelEvent dlgLevel;
        public event LoggerPluginTypes.dlgLevelArrayEvent dlgLevelArray;
        public event LoggerPluginTypes.dlgTrigerLevelEvent dlgTrigerLevel;
        public event LoggerPluginTypes.dlgVoxModeEvent dlgVoxMode;
        public event LoggerPluginTypes.dlgChannelInfoEvent dlgChannelInfo;
        public event LoggerPluginTypes.dlgAllocatedSpaceEvent dlgAllocatedSpace;
        public event LoggerPluginTypes.dlgLocalPathEvent dlgLocalPath;
        public event LoggerPluginTypes.dlgLineNameEvent dlgLineName;

        /// <summary>
        /// The logger; LoggerReflection forwards its getters here.
        /// </summary>
        public LoggerServer.IRealTimeLogger pubRealTimeLogger;

        // The event args read their fields back through this, as a client would.
        private LoggerReflection prvReflection;
        /// <summary>
        /// Started in pubStartServer and stopped in pubStopServer; every delivery from this class
        /// goes through it.
        /// </summary>
        private ICallbackScheduler prvScheduler = CallbackSchedulerFactory.createDefault();

        #endregion Events

        public LoggerServerHandler()
        {
            // Published before anything else, so the LoggerReflection made next, and the event
            // args built from it, reach this handler's logger.
            pubLoggerServerHandler = this;
            // A private instance that is never subscribed to anything; it only lets event args
            // read values from the logger.
            prvReflection = new LoggerReflection();

            // Makes the COM object on Windows; under Mono it finds the stand-in beside the program.
            pubRealTimeLogger = Microsoft.VisualBasic.Interaction.CreateObject("LoggerServer.CRealTimeLogger", "") as LoggerServer.IRealTimeLogger;

            // If the created object is not an IRealTimeLogger, as yields null, this cast lets null
            // through, and the first += throws NullReferenceException. Hooking here, before Start,
            // means no early callback goes unhandled.
            IReflectionEvents_Event locEvents = (IReflectionEvents_Event)pubRealTimeLogger;
            locEvents.Level += new IReflectionEvents_LevelEventHandler(prvLevelEventHandler);
            locEvents.LevelArray += new IReflectionEvents_LevelArrayEventHandler(prvLevelArrayEventHandler);
            locEvents.TrigerLevel += new IReflectionEvents_TrigerLevelEventHandler(prvTrigerLevelEventHandler);
            locEvents.VoxMode += new IReflectionEvents_VoxModeEventHandler(prvVoxModeEventHandler);
            locEvents.ChannelInfo += new IReflectionEvents_ChannelInfoEventHandler(prvChannelInfoEventHandler);
            locEvents.AllocatedSpace += new IReflectionEvents_AllocatedSpaceEventHandler(prvAllocatedSpaceEventHandler);
            locEvents.LocalPath += new IReflectionEvents_LocalPathEventHandler(prvLocalPathEventHandler);
            locEvents.LineName += new IReflectionEvents_LineNameEventHandler(prvLineNameEventHandler);
        }

        #region Interface pubSet

        /// <summary>
        /// The scheduler runs first, so the logger's first events already have a worker.
        /// </summary>
        public void pubStartServer()
        {
            prvScheduler.start();
            pubRealTimeLogger.Start();
        }

        /// <summary>
        /// Reverses the start order: the logger stops producing callbacks before the scheduler that
        /// delivers them stops.
        /// </summary>
        public void pubStopServer()
        {
            pubRealTimeLogger.Stop();
            prvScheduler.stop();
        }

        #endregion

        #region Interface pubPublish

        /// <summary>
        /// Callbacks from the logger. The args are built only when a subscriber exists; each
        /// subscriber is called by the scheduler, and one that throws is unsubscribed.
        /// </summary>
        private void prvLevelEventHandler(int parChannelNumber, int parLineNumber, int parLevel, double parDBmLevel, int parEnableRecord)
        {
            if (dlgLevel != null)
            {
                // The level, dBm level and record-enable values passed in are not put into the
                // args; only the channel and line numbers are, together with prvReflection.
                LoggerPluginTypes.LevelEventArgs locEvent = new LoggerPluginTypes.LevelEventArgs(parChannelNumber, parLineNumber, prvReflection);
                // GetInvocationList takes a snapshot now, so a subscriber added later misses this
                // event. The second delegate removes a subscriber that failed. For example, with
                // two relays subscribed, if one throws it is removed and only the other receives
                // the next event.
                prvScheduler.schedule(dlgLevel.GetInvocationList(),
                    delegate(Delegate d) { ((dlgLevelEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgLevel -= (dlgLevelEvent)d; });
            }
        }

        private void prvLevelArrayEventHandler(int parChannelNumber, object parLevel)
        {
            if (dlgLevelArray != null)
            {
                // The level array reaches subscribers as the raw object from the logger, with no
                // args object built.
                prvScheduler.schedule(dlgLevelArray.GetInvocationList(),
                    delegate(Delegate d) { ((dlgLevelArrayEvent)d)(parChannelNumber, parLevel); },
                    delegate(Delegate d) { dlgLevelArray -= (dlgLevelArrayEvent)d; });
            }
        }

        private void prvTrigerLevelEventHandler(int parChannelNumber, int parLineNumber, int parTrigerLevel)
        {
            if (dlgTrigerLevel != null)
            {
                // The trigger level passed in is not stored; the args hold only the channel and
                // line numbers and prvReflection.
                LoggerPluginTypes.TrigerLevelEventArgs locEvent = new LoggerPluginTypes.TrigerLevelEventArgs(parChannelNumber, parLineNumber, prvReflection);
                prvScheduler.schedule(dlgTrigerLevel.GetInvocationList(),
                    delegate(Delegate d) { ((dlgTrigerLevelEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgTrigerLevel -= (dlgTrigerLevelEvent)d; });
            }
        }

        private void prvVoxModeEventHandler(int parChannelNumber, int parLineNumber, string parVoxMode)
        {
            if (dlgVoxMode != null)
            {
                // The vox mode string is not put into the args; subscribers get only the channel
                // and line numbers and prvReflection.
                LoggerPluginTypes.VoxModeEventArgs locEvent = new LoggerPluginTypes.VoxModeEventArgs(parChannelNumber, parLineNumber, prvReflection);
                prvScheduler.schedule(dlgVoxMode.GetInvocationList(),
                    delegate(Delegate d) { ((dlgVoxModeEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgVoxMode -= (dlgVoxModeEvent)d; });
            }
        }

        private void prvChannelInfoEventHandler(int parChannelNumber, string parChannelInfo)
        {
            if (dlgChannelInfo != null)
            {
                // Only the channel number and prvReflection go into the args; the info string
                // passed in is dropped.
                LoggerPluginTypes.ChannelInfoEventArgs locEvent = new LoggerPluginTypes.ChannelInfoEventArgs(parChannelNumber, prvReflection);
                prvScheduler.schedule(dlgChannelInfo.GetInvocationList(),
                    delegate(Delegate d) { ((dlgChannelInfoEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgChannelInfo -= (dlgChannelInfoEvent)d; });
            }
        }

        private void prvAllocatedSpaceEventHandler(int parChannelNumber, double parAllocatedSpace, sbyte parDiskLatter)
        {
            if (dlgAllocatedSpace != null)
            {
                // The space value and the drive byte passed in are dropped; the args are built
                // from the channel number and prvReflection.
                LoggerPluginTypes.AllocatedSpaceEventArgs locEvent = new LoggerPluginTypes.AllocatedSpaceEventArgs(parChannelNumber, prvReflection);
                prvScheduler.schedule(dlgAllocatedSpace.GetInvocationList(),
                    delegate(Delegate d) { ((dlgAllocatedSpaceEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgAllocatedSpace -= (dlgAllocatedSpaceEvent)d; });
            }
        }

        private void prvLocalPathEventHandler(int parChannelNumber, string parLocalPath)
        {
            if (dlgLocalPath != null)
            {
                // The path string passed in is not stored; the args carry the channel number and
                // prvReflection.
                LoggerPluginTypes.LocalPathEventArgs locEvent = new LoggerPluginTypes.LocalPathEventArgs(parChannelNumber, prvReflection);
                prvScheduler.schedule(dlgLocalPath.GetInvocationList(),
                    delegate(Delegate d) { ((dlgLocalPathEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgLocalPath -= (dlgLocalPathEvent)d; });
            }
        }

        private void prvLineNameEventHandler(int parChannelNumber, int parLineNumber, string parLineName)
        {
            if (dlgLineName != null)
            {
                // The line name passed in is dropped; the args carry the channel and line numbers
                // and prvReflection.
                LoggerPluginTypes.LineNameEventArgs locEvent = new LoggerPluginTypes.LineNameEventArgs(parChannelNumber, parLineNumber, prvReflection);
                prvScheduler.schedule(dlgLineName.GetInvocationList(),
                    delegate(Delegate d) { ((dlgLineNameEvent)d)(locEvent); },
                    delegate(Delegate d) { dlgLineName -= (dlgLineNameEvent)d; });
            }
        }

        #endregion

    } //class LoggerServerHandler

    /// <summary>
    /// Reflect on .Net Remoting
    /// </summary>
    public class LoggerReflection : System.MarshalByRefObject, LoggerPluginTypes.ICommon, LoggerPluginTypes.IReflectionControl, LoggerPluginTypes.IReflectionEvent
    {
        #region Events Invocation

        /// <summary>
        /// Subscribed to by client-side connections through the remoting proxy. Each relay method
        /// below raises one of these events.
        /// </summary>
        public event LoggerPluginTypes.dlgLevelEvent dlgLevel;
        public event LoggerPluginTypes.dlgLevelArrayEvent dlgLevelArray;
        public event LoggerPluginTypes.dlgTrigerLevelEvent dlgTrigerLevel;
        public event LoggerPluginTypes.dlgVoxModeEvent dlgVoxMode;
        public event LoggerPluginTypes.dlgChannelInfoEvent dlgChannelInfo;
        public event LoggerPluginTypes.dlgAllocatedSpaceEvent dlgAllocatedSpace;
        public event LoggerPluginTypes.dlgLocalPathEvent dlgLocalPath;
        public event LoggerPluginTypes.dlgLineNameEvent dlgLineName;

        #endregion Events Invocation

        #region Event Handling

        // Calls each client in turn; a client that cannot be reached is unsubscribed, so the
        // others still get the event.
        private ICallbackScheduler prvScheduler = new CallbackImmediateScheduler();

        /// <summary>
        /// These relays run on the handler's scheduler. With no client subscribed they throw
        /// NullReferenceException, and the handler's scheduler unsubscribes the relay until the
        /// next pubStartMonitoring.
        /// </summary>
        public void pubLevelEvent(LoggerPluginTypes.LevelEventArgs locEvent)
        {
            // Every client receives the same args object that came from the handler. A client
            // whose call fails is removed from dlgLevel by the second delegate.
            prvScheduler.schedule(dlgLevel.GetInvocationList(),
                delegate(Delegate d) { ((dlgLevelEvent)d)(locEvent); },
                delegate(Delegate d) { dlgLevel -= (dlgLevelEvent)d; });
        }

        public void pubLevelArrayEvent(int parChannelNumber, object parLevelArray)
        {
            // Passes the channel number and the raw level array straight on, as the handler
            // delivered them.
            prvScheduler.schedule(dlgLevelArray.GetInvocationList(),
                delegate(Delegate d) { ((dlgLevelArrayEvent)d)(parChannelNumber, parLevelArray); },
                delegate(Delegate d) { dlgLevelArray -= (dlgLevelArrayEvent)d; });
        }

        public void pubTrigerLevelEvent(LoggerPluginTypes.TrigerLevelEventArgs locEvent)
        {
            // Same pattern as pubLevelEvent, for trigger-level changes.
            prvScheduler.schedule(dlgTrigerLevel.GetInvocationList(),
                delegate(Delegate d) { ((dlgTrigerLevelEvent)d)(locEvent); },
                delegate(Delegate d) { dlgTrigerLevel -= (dlgTrigerLevelEvent)d; });
        }

        public void pubVoxModeEvent(LoggerPluginTypes.VoxModeEventArgs locEvent)
        {
            // Same pattern as pubLevelEvent, for vox-mode changes.
            prvScheduler.schedule(dlgVoxMode.GetInvocationList(),
                delegate(Delegate d) { ((dlgVoxModeEvent)d)(locEvent); },
                delegate(Delegate d) { dlgVoxMode -= (dlgVoxModeEvent)d; });
        }

        public void pubChannelInfoEvent(LoggerPluginTypes.ChannelInfoEventArgs locEvent)
        {
            // Delivers the channel-info args to each client; a failing client is removed from
            // dlgChannelInfo.
            prvScheduler.schedule(dlgChannelInfo.GetInvocationList(),
                delegate(Delegate d) { ((dlgChannelInfoEvent)d)(locEvent); },
                delegate(Delegate d) { dlgChannelInfo -= (dlgChannelInfoEvent)d; });
        }

        public void pubAllocatedSpaceEvent(LoggerPluginTypes.AllocatedSpaceEventArgs locEvent)
        {
            // Delivers the allocated-space args to each client; a failing client is removed from
            // dlgAllocatedSpace.
            prvScheduler.schedule(dlgAllocatedSpace.GetInvocationList(),
                delegate(Delegate d) { ((dlgAllocatedSpaceEvent)d)(locEvent); },
                delegate(Delegate d) { dlgAllocatedSpace -= (dlgAllocatedSpaceEvent)d; });
        }

        public void pubLocalPathEvent(LoggerPluginTypes.LocalPathEventArgs locEvent)
        {
            // Delivers the local-path args to each client; a failing client is removed from
            // dlgLocalPath.
            prvScheduler.schedule(dlgLocalPath.GetInvocationList(),
                delegate(Delegate d) { ((dlgLocalPathEvent)d)(locEvent); },
                delegate(Delegate d) { dlgLocalPath -= (dlgLocalPathEvent)d; });
        }

        public void pubLineNameEvent(LoggerPluginTypes.LineNameEventArgs locEvent)
        {
            // Delivers the line-name args to each client; a failing client is removed from
            // dlgLineName.
            prvScheduler.schedule(dlgLineName.GetInvocationList(),
                delegate(Delegate d) { ((dlgLineNameEvent)d)(locEvent); },
                delegate(Delegate d) { dlgLineName -= (dlgLineNameEvent)d; });
        }

        #endregion Event Handling

        #region Interface pubSet

        /// <summary>
        /// Subscribes this object to the handler's events. Calling it again adds duplicate
        /// handlers, and each event is then delivered once per call.
        /// </summary>
        public void pubStartMonitoring()
        {
            // Reads the static handler, so it throws NullReferenceException if no
            // LoggerServerHandler has been constructed.
            LoggerServerHandler locHandler = LoggerServerHandler.pubLoggerServerHandler;
            locHandler.dlgLevel += new LoggerPluginTypes.dlgLevelEvent(this.pubLevelEvent);
            locHandler.dlgLevelArray += new LoggerPluginTypes.dlgLevelArrayEvent(this.pubLevelArrayEvent);
            locHandler.dlgTrigerLevel += new LoggerPluginTypes.dlgTrigerLevelEvent(this.pubTrigerLevelEvent);
            locHandler.dlgVoxMode += new LoggerPluginTypes.dlgVoxModeEvent(this.pubVoxModeEvent);
            locHandler.dlgChannelInfo += new LoggerPluginTypes.dlgChannelInfoEvent(this.pubChannelInfoEvent);
            locHandler.dlgAllocatedSpace += new LoggerPluginTypes.dlgAllocatedSpaceEvent(this.pubAllocatedSpaceEvent);
            locHandler.dlgLocalPath += new LoggerPluginTypes.dlgLocalPathEvent(this.pubLocalPathEvent);
            locHandler.dlgLineName += new LoggerPluginTypes.dlgLineNameEvent(this.pubLineNameEvent);
        }

        /// <summary>
        /// Removing a handler that was never added, or that the scheduler already removed, does
        /// nothing.
        /// </summary>
        public void pubStopMonitoring()
        {
            // Each delegate equals its counterpart in pubStartMonitoring because it has the same
            // instance and method. Each -= removes one matching entry, so after two start calls
            // one stop leaves one copy subscribed.
            LoggerServerHandler locHandler = LoggerServerHandler.pubLoggerServerHandler;
            locHandler.dlgLevel -= new LoggerPluginTypes.dlgLevelEvent(this.pubLevelEvent);
            locHandler.dlgLevelArray -= new LoggerPluginTypes.dlgLevelArrayEvent(this.pubLevelArrayEvent);
            locHandler.dlgTrigerLevel -= new LoggerPluginTypes.dlgTrigerLevelEvent(this.pubTrigerLevelEvent);
            locHandler.dlgVoxMode -= new LoggerPluginTypes.dlgVoxModeEvent(this.pubVoxModeEvent);
            locHandler.dlgChannelInfo -= new LoggerPluginTypes.dlgChannelInfoEvent(this.pubChannelInfoEvent);
            locHandler.dlgAllocatedSpace -= new LoggerPluginTypes.dlgAllocatedSpaceEvent(this.pubAllocatedSpaceEvent);
            locHandler.dlgLocalPath -= new LoggerPluginTypes.dlgLocalPathEvent(this.pubLocalPathEvent);
            locHandler.dlgLineName -= new LoggerPluginTypes.dlgLineNameEvent(this.pubLineNameEvent);
        }

        #endregion Interface pubSet

        #region Interface pubGet

        /// <summary>
        /// All getters forward to the logger of the static handler and throw if it is null.
        /// </summary>
        private static LoggerServer.IRealTimeLogger prvLogger
        {
            // Read again on every access, so once a newer handler is constructed, all getters
            // reach its logger.
            get { return LoggerServerHandler.pubLoggerServerHandler.pubRealTimeLogger; }
        }

        /// <summary>
        /// Each getter passes its arguments to the logger unchanged and returns its result, with no
        /// range check or caching here.
        /// </summary>
        public int pubGetWholeLinesNumber() { return prvLogger.GetWholeLinesNumber(); }
        public int pubGetLinesNumber(int locChannelsNumber) { return prvLogger.GetLinesNumber(locChannelsNumber); }
        /// <summary>
        /// The client's pubCheckConnection calls this, so that check succeeds only when this
        /// object, the static handler and its logger all answer.
        /// </summary>
        public int pubGetChannelsNumber() { return prvLogger.GetChannelsNumber(); }
        public float pubGetVuLevelMin() { return prvLogger.GetVuLevelMin(); }
        public float pubGetVuLevelRange() { return prvLogger.GetVuLevelRange(); }
        public float pubGetGreenVuLevel() { return prvLogger.GetGreenVuLevel(); }
        public float pubGetYellowVuLevel() { return prvLogger.GetYellowVuLevel(); }
        public string pubGetVuLevelPrecision() { return prvLogger.GetVuLevelPrecision(); }
        public string pubGetAppVersion() { return prvLogger.GetAppVersion(); }
        public string pubGetCmpVersion() { return prvLogger.GetCmpVersion(); }
        public string pubGetDrvVersion() { return prvLogger.GetDrvVersion(); }
        public string pubGetFrmVersion() { return prvLogger.GetFrmVersion(); }
        public string pubGetHrdVersion() { return prvLogger.GetHrdVersion(); }
        public string pubGetLoggerModel() { return prvLogger.GetLoggerModel(); }
        /// <summary>
        /// The channel number is passed on as given; which values are valid is up to the logger.
        /// </summary>
        public int pubGetLoggerState(int channelNumber) { return prvLogger.GetLoggerState(channelNumber); }
        public int pubGetDevicesNumber() { return prvLogger.GetDevicesNumber(); }

        /// <summary>
        /// The per-line getters take a channel number and a line number and pass both unchanged to
        /// the logger.
        /// </summary>
        public int pubGetLevel(int ChannelNumber, int LineNumber) { return prvLogger.GetLevel(ChannelNumber, LineNumber); }
        public double pubGetdBmLevel(int ChannelNumber, int LineNumber) { return prvLogger.GetdBmLevel(ChannelNumber, LineNumber); }
        public int pubGetTrigerLevel(int ChannelNumber, int LineNumber) { return prvLogger.GetTrigerLevel(ChannelNumber, LineNumber); }
        public string pubGetVoxMode(int ChannelNumber, int LineNumber) { return prvLogger.GetVoxMode(ChannelNumber, LineNumber); }
        public int pubGetEnableRecord(int ChannelNumber, int LineNumber) { return prvLogger.GetEnableRecord(ChannelNumber, LineNumber); }
        public string pubGetChannelInfo(int ChannelNumber) { return prvLogger.GetChannelInfo(ChannelNumber); }
        public double pubGetAllocatedSpace(int ChannelNumber) { return prvLogger.GetAllocatedSpace(ChannelNumber); }
        /// <summary>
        /// Returns the drive value as the sbyte the logger gives, without conversion.
        /// </summary>
        public sbyte pubGetDriveLetter(int ChannelNumber) { return prvLogger.GetDriveLetter(ChannelNumber); }
        public string pubGetLocalPath(int ChannelNumber) { return prvLogger.GetLocalPath(ChannelNumber); }
        public string pubGetLineName(int ChannelNumber, int LineNumber) { return prvLogger.GetLineName(ChannelNumber, LineNumber); }

        #endregion Interface pubGet
    }
}
