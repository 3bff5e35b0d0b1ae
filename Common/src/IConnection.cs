using System;
using System.Runtime;

namespace Common
{
  public interface IConnection
  {
    StatusBarEventArgs pubGetStatusBarArgs();
    void pubAttachToPlugin(IPlugin parILoggerControl);
    void pubDetachFromPlugin();
    void pubConnectToLoggerServer(String parURI);
    void pubDisconnectFromLoggerServer();
    bool pubCheckConnection();
    String pubGetDefaultPort();
    void pubPluginVisibleChanged(bool parVisible);
    int pubGetServiceState();
    string pubGetServiceName();
  }
}
