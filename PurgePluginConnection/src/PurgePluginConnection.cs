/*
 * Connects a host plugin to a purge server over .NET Remoting. pubAttachToPlugin stores the
 * plugin's control and event interfaces. pubConnectToLoggerServer gets a PurgeReflection proxy,
 * gives it to the plugin as its control interface, and subscribes the plugin's event interface to
 * the proxy's five events before monitoring starts. pubDisconnectFromLoggerServer undoes those
 * subscriptions, and pubCheckConnection tests the proxy with a cheap call. The order is attach,
 * connect, disconnect, detach, because connect and disconnect skip all event work while the event
 * interface is unset.
 */
using System;
using System.Runtime;
using System.Runtime.Remoting;
using Common;
using PurgePluginTypes;


namespace PurgePluginConnection
{

    public class PurgePluginConnection : Common.IConnection
    {
        #region Interface Definitieion

        /// <summary>
        /// Returns the same shared instance on every call, reset each time to an empty string and
        /// color 0, so any change a caller makes to it is undone by the next call.
        /// </summary>
        public Common.StatusBarEventArgs pubGetStatusBarArgs()
        {
            // Not implemented
            prvStatusBarEventArgs.pubString = "";
            prvStatusBarEventArgs.pubColor = 0;
            return prvStatusBarEventArgs;
        }

        public void pubAttachToPlugin(Common.IPlugin parIPurgePluginControl)
        {
            // Plugin API
            prvIPurgePluginControl = (PurgePluginTypes.IPurgePluginControl)parIPurgePluginControl;
            prvIPurgeEvent = prvIPurgePluginControl.pubGetIPurgeEventInterface();
        }

        public void pubDetachFromPlugin()
        {
            // Only clears references and leaves the proxy subscriptions in place. Disconnect does
            // nothing once prvIPurgeEvent is null, so it must run before this.
            prvIPurgeEvent = null;  // Applikation API
            prvIPurgePluginControl = null; // Plugin API
        }

        #endregion Interface Definition

        #region Remoting connection

        /// <summary>
        /// Activator.GetObject only builds a proxy for the well-known object at parURI plus the
        /// fixed path, so no server is contacted here. An unreachable server first shows up on the
        /// first call through the proxy.
        /// </summary>
        public void pubConnectToLoggerServer(string parURI)
        {
            // Remoting connection
            prvPurgeReflection = (PurgeReflection)Activator.GetObject(
                typeof(PurgeReflection), parURI + "/TorraNix/PurgeReflection");

            // Kommunikation aktivieren
            if ((prvIPurgeEvent != null))
                prvIPurgePluginControl.pubSetPurgeControlInterface(prvPurgeReflection);

            // Handlers are added before pubStartMonitoring so the proxy's events already have
            // subscribers when relaying begins. Connecting twice adds every handler again, and
            // each event then arrives twice.
            if (prvIPurgeEvent != null)
            {
                prvPurgeReflection.dlgPurge += new PurgePluginTypes.dlgPurgeEvent(this.prvIPurgeEvent.pubPurgeEvent);
                prvPurgeReflection.dlgPurgeDrive += new PurgePluginTypes.dlgPurgeDriveEvent(this.prvIPurgeEvent.pubPurgeDriveEvent);
                prvPurgeReflection.dlgPurgeLine += new PurgePluginTypes.dlgPurgeLineEvent(this.prvIPurgeEvent.pubPurgeLineEvent);
                prvPurgeReflection.dlgPurgeDrivesNumber += new PurgePluginTypes.dlgPurgeDrivesNumberEvent(this.prvIPurgeEvent.pubPurgeDrivesNumberEvent);
                prvPurgeReflection.dlgPurgeLinesNumber += new PurgePluginTypes.dlgPurgeLinesNumberEvent(this.prvIPurgeEvent.pubPurgeLinesNumberEvent);
                
                // Start Polling from Remoting Server
                this.prvPurgeReflection.pubStartMonitoring();
            }
        }

        public void pubDisconnectFromLoggerServer()
        {
            // Without a connect there is no proxy to stop.
            if (prvIPurgeEvent != null && prvPurgeReflection != null)
            {
                // Monitoring stops first so the server stops relaying before the client handlers
                // go. Each removal has its own try, so one failed remote call does not skip the
                // rest.
                prvPurgeReflection.pubStopMonitoring();
                
                try
                {
                    prvPurgeReflection.dlgPurge -= new PurgePluginTypes.dlgPurgeEvent(this.prvIPurgeEvent.pubPurgeEvent);
                }
                catch { }

                try
                {
                    prvPurgeReflection.dlgPurgeDrive -= new PurgePluginTypes.dlgPurgeDriveEvent(this.prvIPurgeEvent.pubPurgeDriveEvent);
                }
                catch { }

                try
                {
                    prvPurgeReflection.dlgPurgeLine -= new PurgePluginTypes.dlgPurgeLineEvent(this.prvIPurgeEvent.pubPurgeLineEvent);
                }
                catch { }
                try
                {
                    prvPurgeReflection.dlgPurgeDrivesNumber -= new PurgePluginTypes.dlgPurgeDrivesNumberEvent(this.prvIPurgeEvent.pubPurgeDrivesNumberEvent);
                }
                catch { }
                try
                {
                    prvPurgeReflection.dlgPurgeLinesNumber -= new PurgePluginTypes.dlgPurgeLinesNumberEvent(this.prvIPurgeEvent.pubPurgeLinesNumberEvent);
                }
                catch { }
            }
        }

        #region Get-Functions

        /// <summary>
        /// Uses pubGetPurgeLinesNumber as a probe, and any exception, such as a remoting failure,
        /// gives false. With no proxy yet it returns true; the proxy is kept after disconnect, so
        /// the probe still runs then.
        /// </summary>
        public bool pubCheckConnection()
        {
            try
            {
                if (prvPurgeReflection != null)
                    prvPurgeReflection.pubGetPurgeLinesNumber();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public string pubGetDefaultPort()
        {
            return "8086";
        }

        #endregion

        
        #region Not Used Functions
        
        public void pubPluginVisibleChanged(Boolean parVisible)
        {
        //not used
        }

        public int pubGetServiceState()
        {
            // not used
            return 0;
        }
        public string pubGetServiceName()
        {

            // not used
            return "TorraNix";
        }

        #endregion
        
        #endregion Remoting connection

        #region Private

        private Common.StatusBarEventArgs prvStatusBarEventArgs = new Common.StatusBarEventArgs();
        private IPurgeEvent prvIPurgeEvent = null;
        private PurgeReflection prvPurgeReflection = null;
        private IPurgePluginControl prvIPurgePluginControl = null;

        #endregion
    }
}
