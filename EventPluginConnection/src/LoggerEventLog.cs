/*
 * Serves the event log to remote clients as a MarshalByRefObject, while the state it reads and
 * changes lives in the static EventServerHandler.pubEventServerHandler and
 * WELLAVEXLog.pubWELLAVEXLog instances, so both must exist before any call. Clients either
 * subscribe with pubStartMonitoring to get each new entry the handler forwards, or poll with the
 * array methods. The index-based reads move the handler's pubPrevIndex to the newest entry
 * returned, which pubGetCurrentIndex reports so a later pubGetEventLogArrayStartingFrom can resume
 * from it.
 */
using System;
using System.Collections;
using EventPluginTypes;
using EventServer;
using EventLog = System.Diagnostics.EventLog;
using EventLogEntryCollection = System.Diagnostics.EventLogEntryCollection;

namespace EventPluginConnection {
  // This class implements remote interface.
  public class LoggerEventLog : MarshalByRefObject, ILoggerEventLog{
    public event MessageEventDelegate pubMessageEventDelegate;

    /// <summary>
    /// Forwards an entry from the handler to this object's own subscribers; with none attached the
    /// entry is dropped.
    /// </summary>
    private void pubMessageEvent(EventLogEntryInfo parEvent){
      if (pubMessageEventDelegate != null)
        pubMessageEventDelegate(parEvent);
    }
    
    public bool pubGetEventConnectionStatus() {
      return EventServerHandler.pubEventServerHandler.pubConnectionStauts;
    }
    /// <summary>
    /// Setting the flag back to true lets the handler forward entries again after a failure cleared
    /// it.
    /// </summary>
    public void pubStartMonitoring() {
      EventServerHandler.pubEventServerHandler.pubMessageEventDelegate += new MessageEventDelegate(pubMessageEvent);
      EventServerHandler.pubEventServerHandler.pubConnectionStauts = true;
    }

    /// <summary>
    /// Removal works with a fresh delegate because delegates compare equal by target and method.
    /// </summary>
    public void pubStopMonitoring() {
      EventServerHandler.pubEventServerHandler.pubMessageEventDelegate -= new MessageEventDelegate(pubMessageEvent);
    }

    public int pubGetSourcesNumber() {
      return WELLAVEXLog.pubWELLAVEXLog.pubSourceNames.Count;
    }

    public string pubGetSourceName(int parSourceIndex) {
      return((string)WELLAVEXLog.pubWELLAVEXLog.pubSourceNames[parSourceIndex]);
    }

    public int pubGetCurrentIndex() {
      return EventServerHandler.pubEventServerHandler.pubPrevIndex;
    }

    public ArrayList pubGetEventLogArrayStartingFrom(int parIndex) {
      EventLogEntryCollection locEventLogCollection = WELLAVEXLog.pubWELLAVEXLog.pubEventLog.Entries;
      ArrayList locArrayList = null;
      int locEventCount = locEventLogCollection.Count;
      int locMaxIndex = parIndex;
      if (locEventCount != 0) {
        locArrayList = new ArrayList();
        // Scans from newest to oldest for the entry whose Index matches; with no match locCount
        // ends at -1.
        int locCount = locEventCount - 1;
        while ( locCount >= 0) {
          if( locEventLogCollection[locCount].Index == parIndex){
            break;
          }
          locCount--;
        }
        // Starts just after the match, or at position 0 when none matched, so an unknown index
        // returns the whole log. Example: indices 5, 6, 7 with parIndex 6 match position 1 and
        // return only entry 7.
        locCount++;
        while (locCount < locEventCount) {
          EventLogEntryInfo locEventLogEntryInfo;
          try {
            locEventLogEntryInfo =
              new EventLogEntryInfo(locEventLogCollection[locCount]);
            // An entry that cannot be read ends the list, keeping the entries read before it.
            locMaxIndex = locEventLogEntryInfo.pubIndex;
          } catch {
            break;
          }
          locArrayList.Add(locEventLogEntryInfo);
          locCount++;
        }
      }
      // Stays the given index when the log is empty or nothing newer was found, and then the method
      // returns null or an empty list.
      EventServerHandler.pubEventServerHandler.pubPrevIndex = locMaxIndex;
      return locArrayList;
    }

    // Gets the event information for the given number of most recent
    // log entries
    public ArrayList pubGetEventLogArray(int parMaxEventNumber) {
      ArrayList pubArrayList = new ArrayList();
      EventLogEntryCollection locEventLogEntryCollection =
        WELLAVEXLog.pubWELLAVEXLog.pubEventLog.Entries;
      int locEventCount = locEventLogEntryCollection.Count;
      int locCount = 0;
      int locPrevIndex = EventServerHandler.pubEventServerHandler.pubPrevIndex;
      // Example: 10 entries and parMaxEventNumber 3 start at position 7 and return the last three;
      // a value at or above the count returns every entry, and 0 returns an empty list.
      if (locEventCount > parMaxEventNumber)
        locCount = locEventCount - parMaxEventNumber;
      while (locCount < locEventCount) {
        EventLogEntryInfo locEventLogEntryInfo;
        try{
          locEventLogEntryInfo =
            new EventLogEntryInfo(locEventLogEntryCollection[locCount]);
          locPrevIndex = locEventLogEntryInfo.pubIndex;
        } catch (Exception) {
          break;
        }
        pubArrayList.Add(locEventLogEntryInfo);
        locCount++;
      }
      // Keeps the previous value when no entry was read.
      EventServerHandler.pubEventServerHandler.pubPrevIndex = locPrevIndex;
      return pubArrayList;
    }

    // Gets the event information for events falling between two dates
    // parBegin to parEnd used to set the range
    public ArrayList pubGetEventLogFilteredByTimeArray(DateTime parBegin, DateTime parEnd){
      ArrayList locArrayList = new ArrayList();
      EventLogEntryCollection locEventLogEntryCollection = WELLAVEXLog.pubWELLAVEXLog.pubEventLog.Entries;
      int locEventCount = locEventLogEntryCollection.Count;
      for (int locCount = 0; locCount < locEventCount; locCount++) {
        DateTime locTime = locEventLogEntryCollection[locCount].TimeGenerated;
        // Both bounds are inclusive, and the whole log is scanned rather than stopping after
        // parEnd.
        if (locTime < parBegin || locTime > parEnd)
          continue;
        EventLogEntryInfo locEventLogEntryInfo =
          new EventLogEntryInfo(locEventLogEntryCollection[locCount]);
        locArrayList.Add(locEventLogEntryInfo);
      }
      return locArrayList;
    }
  }
}
