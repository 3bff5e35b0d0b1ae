using System.Collections;
using System.Diagnostics;

namespace EventServer {
  /// <summary>
  /// The Application event log that the logger's services write to, and the names of their event
  /// sources. The last constructed instance is the one EventServerHandler and LoggerEventLog use.
  /// </summary>
  public class WELLAVEXLog {
    public static WELLAVEXLog pubWELLAVEXLog;
    public EventLog pubEventLog;
    // The services of the product, under the names the service manager and the connections use.
    public ArrayList pubSourceNames = new ArrayList(new string[] {"BelleVelWinService", "WellavexEventWinService", "BraneNo", "TorraNix"});

    public WELLAVEXLog() {
      pubWELLAVEXLog = this;
      // A source not yet registered is registered in the Application log; in a new folder of a
      // file-based log (Mono) this also creates the log itself.
      foreach (string locSourceName in pubSourceNames) {
        if (!EventLog.SourceExists(locSourceName))
          EventLog.CreateEventSource(locSourceName, "Application");
      }
      pubEventLog = new EventLog("Application", ".");
      // EntryWritten is raised only while this is set.
      pubEventLog.EnableRaisingEvents = true;
    }
  }
}
