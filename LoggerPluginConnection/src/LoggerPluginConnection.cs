/*
 * Links an application to a remote logger, in three steps. pubAttachToPlugin stores the plug-in's
 * control interface and its event sink. pubConnectToLoggerServer then makes a remoting proxy for
 * LoggerReflection, hands that proxy to the plug-in, routes the proxy's eight events into the sink
 * and asks the server to start monitoring. pubDisconnectFromLoggerServer undoes the wiring. Attach
 * must come before connect, because both connect and disconnect do their wiring only while the
 * sink field is set.
 */
using System;
using Common;
using LoggerPluginTypes;


namespace LoggerPluginConnection
{

    /// <summary>
    /// Application-side connection. It attaches to the plug-in, gets a remoting proxy to
    /// LoggerReflection, and chains its events into the plug-in's IReflectionEvent sink.
    /// </summary>
    public class LoggerPluginConnection : Common.IConnection
    {
        #region Interface Definition

        /// <summary>
        /// Returns the one shared instance from prvStatusBarEventArgs and blanks its text and
        /// colour on every call, so a reference kept from an earlier call is reset too.
        /// </summary>
        public Common.StatusBarEventArgs pubGetStatusBarArgs()
        {
            prvStatusBarEventArgs.pubString = "";
            prvStatusBarEventArgs.pubColor = 0;
            return prvStatusBarEventArgs;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the plug-in implements ILoggerPluginControl.
        /// </summary>
        public void pubAttachToPlugin(Common.IPlugin parILoggerControl)
        {
            prvILoggerPluginControl = (LoggerPluginTypes.ILoggerPluginControl)parILoggerControl;
            // Whether this sink field is set decides whether connect and disconnect wire events at
            // all.
            prvIReflectionEvent = prvILoggerPluginControl.pubGetIReflectionEventInterface();
        }

        /// <summary>
        /// Clears only the plug-in references. Handlers already added to the proxy stay in place,
        /// and a later disconnect finds the sink null and skips both stopping monitoring and
        /// removing them, so disconnect has to run before detach.
        /// </summary>
        public void pubDetachFromPlugin()
        {
            prvIReflectionEvent = null;
            prvILoggerPluginControl = null;
        }

        #endregion Interface Definition

        #region Remoting connection

        public void pubConnectToLoggerServer(string parURI)
        {
            prvLoggerReflection = (LoggerReflection)Activator.GetObject(
                typeof(LoggerReflection), parURI + "/BraneNo/LoggerReflection");

            // If no plug-in is attached, only the proxy is stored: no events are wired and
            // monitoring is not started.
            if (prvIReflectionEvent != null)
            {
                // The plug-in receives the same proxy as both its control interface and its common
                // interface, plus this connection.
                prvILoggerPluginControl.pubSetReflectionControlInterface(prvLoggerReflection);
                prvILoggerPluginControl.pubSetCommonInterface(prvLoggerReflection);
                prvILoggerPluginControl.SetLoggerPluginConnection(this);

                // The sink handlers are added before monitoring starts, so the first events
                // relayed have a receiver.
                prvLoggerReflection.dlgLevel += new LoggerPluginTypes.dlgLevelEvent(this.prvIReflectionEvent.pubLevelEvent);
                prvLoggerReflection.dlgLevelArray += new LoggerPluginTypes.dlgLevelArrayEvent(this.prvIReflectionEvent.pubLevelArrayEvent);
                prvLoggerReflection.dlgTrigerLevel += new LoggerPluginTypes.dlgTrigerLevelEvent(this.prvIReflectionEvent.pubTrigerLevelEvent);
                prvLoggerReflection.dlgVoxMode += new LoggerPluginTypes.dlgVoxModeEvent(this.prvIReflectionEvent.pubVoxModeEvent);
                prvLoggerReflection.dlgChannelInfo += new LoggerPluginTypes.dlgChannelInfoEvent(this.prvIReflectionEvent.pubChannelInfoEvent);
                prvLoggerReflection.dlgAllocatedSpace += new LoggerPluginTypes.dlgAllocatedSpaceEvent(this.prvIReflectionEvent.pubAllocatedSpaceEvent);
                prvLoggerReflection.dlgLocalPath += new LoggerPluginTypes.dlgLocalPathEvent(this.prvIReflectionEvent.pubLocalPathEvent);
                prvLoggerReflection.dlgLineName += new LoggerPluginTypes.dlgLineNameEvent(this.prvIReflectionEvent.pubLineNameEvent);

                // On the server this subscribes that LoggerReflection instance to the handler's
                // events; from then on the relays call the handlers added above.
                prvLoggerReflection.pubStartMonitoring();
            }
        }

        /// <summary>
        /// Monitoring stops first, so the server no longer relays into this proxy while its
        /// handlers are being removed. Removal failures are ignored because the connection may
        /// already be gone.
        /// </summary>
        public void pubDisconnectFromLoggerServer()
        {
            if (prvIReflectionEvent != null)
            {
                prvLoggerReflection.pubStopMonitoring();

                try
                {
                    // Each new delegate equals the one added in connect because it has the same
                    // target and method, so -= finds and removes it.
                    prvLoggerReflection.dlgLevel -= new LoggerPluginTypes.dlgLevelEvent(this.prvIReflectionEvent.pubLevelEvent);
                    prvLoggerReflection.dlgLevelArray -= new LoggerPluginTypes.dlgLevelArrayEvent(this.prvIReflectionEvent.pubLevelArrayEvent);
                    prvLoggerReflection.dlgTrigerLevel -= new LoggerPluginTypes.dlgTrigerLevelEvent(this.prvIReflectionEvent.pubTrigerLevelEvent);
                    prvLoggerReflection.dlgVoxMode -= new LoggerPluginTypes.dlgVoxModeEvent(this.prvIReflectionEvent.pubVoxModeEvent);
                    prvLoggerReflection.dlgChannelInfo -= new LoggerPluginTypes.dlgChannelInfoEvent(this.prvIReflectionEvent.pubChannelInfoEvent);
                    prvLoggerReflection.dlgAllocatedSpace -= new LoggerPluginTypes.dlgAllocatedSpaceEvent(this.prvIReflectionEvent.pubAllocatedSpaceEvent);
                    prvLoggerReflection.dlgLocalPath -= new LoggerPluginTypes.dlgLocalPathEvent(this.prvIReflectionEvent.pubLocalPathEvent);
                    prvLoggerReflection.dlgLineName -= new LoggerPluginTypes.dlgLineNameEvent(this.prvIReflectionEvent.pubLineNameEvent);
                }
                catch { }
            }
        }

        #region Get-Functions

        /// <summary>
        /// Returns false only if the remote call throws. If no proxy exists yet, for example before
        /// any connect, nothing is called and the result is true.
        /// </summary>
        public bool pubCheckConnection()
        {
            try
            {
                if (prvLoggerReflection != null)
                    prvLoggerReflection.pubGetChannelsNumber();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A fixed string; nothing in this class reads it.
        /// </summary>
        public string pubGetDefaultPort()
        {
            return "8087";
        }

        #endregion

        #region Not Used Functions

        public void pubPluginVisibleChanged(Boolean parVisible)
        {
        //not used
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int pubGetServiceState()
        {
            // not used
            return 0;
        }

        /// <summary>
        /// The same literal used as the first segment of the remoting path in
        /// pubConnectToLoggerServer.
        /// </summary>
        public string pubGetServiceName()
        {
            return "BraneNo";
        }

        #endregion

        #endregion Remoting connection

        #region Private

        /// <summary>
        /// The single instance that pubGetStatusBarArgs resets and returns.
        /// </summary>
        private Common.StatusBarEventArgs prvStatusBarEventArgs = new Common.StatusBarEventArgs();
        /// <summary>
        /// Set by pubAttachToPlugin and cleared by pubDetachFromPlugin.
        /// </summary>
        private IReflectionEvent prvIReflectionEvent = null;
        /// <summary>
        /// Set by pubConnectToLoggerServer; disconnect does not clear it.
        /// </summary>
        private LoggerReflection prvLoggerReflection = null;
        private ILoggerPluginControl prvILoggerPluginControl = null;

        #endregion
    }
}
