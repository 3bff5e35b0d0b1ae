using System;
using System.Diagnostics;
using EventPluginTypes;
using EventServer;

namespace EventPluginConnection {
  /// <summary>
  /// Records the index of the newest log entry seen, passes the entry to the subscribers, and
  /// clears the connection flag when an entry can no longer be read or passed on. The last
  /// constructed instance is the one the remote object uses.
  /// </summary>
  public class EventServerHandler {
    public static EventServerHandler pubEventServerHandler;
    public event MessageEventDelegate pubMessageEventDelegate;
    public bool pubConnectionStauts = true;
    public int pubPrevIndex = 0;

    public EventServerHandler() {
      pubEventServerHandler = this;
      new WELLAVEXLog();
      WELLAVEXLog.pubWELLAVEXLog.pubEventLog.EntryWritten += new EntryWrittenEventHandler (pubEntryWrittenEventHandler);
    }

    public void pubEntryWrittenEventHandler(System.Object locSender, EntryWrittenEventArgs e) {
      // Only tracks entries while a viewer is subscribed and the log is still readable; after one
      // failure it stops until monitoring restarts.
      if(pubMessageEventDelegate != null && pubConnectionStauts) {
        try {
          EventLogEntryInfo locEventInfo = new EventLogEntryInfo(e.Entry);
          pubPrevIndex = locEventInfo.pubIndex;
          pubMessageEventDelegate(locEventInfo);
        } catch {
          pubConnectionStauts = false;
        }
      }
    }
  }
}
