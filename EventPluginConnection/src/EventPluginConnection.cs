using System;
using System.Runtime.Remoting;

using Common;
using EventPluginTypes;

namespace EventPluginConnection {
  public class EventPluginConnection : IConnection {
    /// <summary>
    /// Both branches currently set the same empty text and color 0.
    /// </summary>
    public StatusBarEventArgs pubGetStatusBarArgs(){
      if (prvLoggerEventLog != null){
        prvStatusBarEventArgs.pubString = "";
        prvStatusBarEventArgs.pubColor = 0;
      }else{
        prvStatusBarEventArgs.pubString = "";
        prvStatusBarEventArgs.pubColor = 0;
      }
      return prvStatusBarEventArgs;
    }
    
    private StatusBarEventArgs prvStatusBarEventArgs = new StatusBarEventArgs();
    private IEventPluginControl prvIEventPluginControl;
    /// <summary>
    /// Held from a successful connect until disconnect, so the status and service state follow it.
    /// </summary>
    private LoggerEventLog prvLoggerEventLog;
    
    public void pubAttachToPlugin(IPlugin parIEventPluginControl){
      prvIEventPluginControl = (IEventPluginControl) parIEventPluginControl;
    }
    
    public void pubDetachFromPlugin(){
      prvIEventPluginControl = null;
    }

    /// <summary>
    /// The first remote call throws when the service does not answer; the caller then retries.
    /// </summary>
    public void pubConnectToLoggerServer(string parURI){
      LoggerEventLog locLoggerEventLog = (LoggerEventLog) Activator.GetObject(
        typeof(LoggerEventLog), parURI + "/WellavexEvent/LoggerEventLog");
      locLoggerEventLog.pubGetEventConnectionStatus();
      prvLoggerEventLog = locLoggerEventLog;
      if (prvIEventPluginControl != null)
        prvIEventPluginControl.pubSetLoggerEventLogInterface(prvLoggerEventLog);
    }

    public void pubDisconnectFromLoggerServer(){
      prvLoggerEventLog = null;
    }

    /// <summary>
    /// A remote call is the probe: an exception, or a log the server can no longer read, counts as
    /// lost. Never connected still returns true.
    /// </summary>
    public bool pubCheckConnection(){
      try {
        if (prvLoggerEventLog != null)
          return prvLoggerEventLog.pubGetEventConnectionStatus();
      } catch {
        return false;
      }
      return true;
    }

    public string pubGetDefaultPort(){
      return "8089";
    }

    public void pubPluginVisibleChanged(bool parVisible){}
    public int pubGetServiceState(){
      // The service counts as started only while a logger object is held.
      if(prvLoggerEventLog != null) return (int) EServiceStateType.uiServiceStarted;
      return (int) EServiceStateType.uiServiceStopped;
    }
    public string pubGetServiceName(){
      return "WellavexEventWinService";
    }
  }
}
