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
    /// Never assigned here, so the status and service state depend on whether it was set elsewhere.
    /// </summary>
    private LoggerEventLog prvLoggerEventLog;
    
    public void pubAttachToPlugin(IPlugin parIEventPluginControl){
      prvIEventPluginControl = (IEventPluginControl) parIEventPluginControl;
    }
    
    public void pubDetachFromPlugin(){
      prvIEventPluginControl = null;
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
