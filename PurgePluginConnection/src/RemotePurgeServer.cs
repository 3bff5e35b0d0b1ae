/*
 * Exposes a COM purge server to remoting clients. RemotePurgeServer creates the COM object by
 * ProgId, forwards its getters and start/stop, and republishes its COM events as .NET events. Its
 * constructor stores it in a static field that PurgeReflection reads for every call, so one must
 * be constructed before any client call arrives. PurgeReflection is the MarshalByRefObject that
 * clients reach: its getters forward to that static instance, and pubStartMonitoring subscribes
 * its relay methods to the instance's events. Those relays then pass each event to the client
 * handlers on PurgeReflection's own events, so data flows from COM event to RemotePurgeServer
 * handler to PurgeReflection relay to client.
 */
using System;
using PurgePluginTypes;
using PurgeServer;

namespace PurgePluginConnection
{
    
	/// <summary>
	/// Holds one COM purge instance and maps each of its COM events onto a .NET event; the
	/// subscribers shown here are the PurgeReflection relays.
	/// </summary>
	public class RemotePurgeServer 
	{ 

	#region Singleton

	/// <summary>
	/// Static instance that PurgeReflection reads on every call; the constructor assigns it, and
	/// until one is made PurgeReflection calls throw NullReferenceException.
	/// </summary>
	public static RemotePurgeServer pubRemotePurgeServer;

	#endregion Singleton

	#region Events

	// Event for polling status changes
	public event PurgePluginTypes.dlgPurgeEvent dlgPurge;
	/// <summary>
	/// Raised only by the handlers below; each one mirrors one COM event and carries its values in
	/// a PurgePluginTypes args object.
	/// </summary>
	public event PurgePluginTypes.dlgPurgeLineEvent dlgPurgeLine;
	public event PurgePluginTypes.dlgPurgeDriveEvent dlgPurgeDrive;
    public event PurgePluginTypes.dlgPurgeDrivesNumberEvent dlgPurgeDrivesNumber;
    public event PurgePluginTypes.dlgPurgeLinesNumberEvent dlgPurgeLinesNumber;

    /// <summary>
    /// Every pubGet, pubStart and pubStop call goes through this field; the constructor assigns it.
    /// </summary>
    private PurgeServer.IPurgeInstance prvIPurgeInstance;
    
    #endregion Events

    /// <summary>
    /// Sets the singleton, creates the purge server by its ProgId and hooks its events to the handlers below.
    /// </summary>
    public RemotePurgeServer()
    {
        // Assigned before the COM object is created. Constructing a second instance replaces it,
        // so PurgeReflection calls then go to the newer one while the older one stays hooked to
        // its own COM object.
        pubRemotePurgeServer = this;
        // Late-bound COM creation by ProgId, which throws if the object cannot be created; the
        // cast throws if the object lacks IPurgeInstance.
        prvIPurgeInstance = (PurgeServer.IPurgeInstance)Microsoft.VisualBasic.Interaction.CreateObject("PurgeServer.CPurgeInstance");
        // The same COM object is cast to its interop event interface, because that is where
        // handlers for its COM events are added.
        PurgeServer.IPurgeEvents_Event locEvents = (PurgeServer.IPurgeEvents_Event)prvIPurgeInstance;
        locEvents.PurgeLine += new PurgeServer.IPurgeEvents_PurgeLineEventHandler(pubPurgeLineEventHandler);
        locEvents.PurgeDrive += new PurgeServer.IPurgeEvents_PurgeDriveEventHandler(pubPurgeDriveEventHandler);
        locEvents.Purge += new PurgeServer.IPurgeEvents_PurgeEventHandler(pubPurgeEventHandler);
        locEvents.PurgeDrivesNumber += new PurgeServer.IPurgeEvents_PurgeDrivesNumberEventHandler(pubPurgeDrivesNumberEventHandler);
        locEvents.PurgeLinesNumber += new PurgeServer.IPurgeEvents_PurgeLinesNumberEventHandler(pubPurgeLinesNumberEventHandler);
    }

    #region Interface pubGet

    /// <summary>
    /// These getters pass straight through to the COM object. The index ranges and values are
    /// whatever it defines, and any COM exception reaches the caller, for remoting clients across
    /// the remoting call.
    /// </summary>
    public int pubGetPurgeLinesNumber()
    {
        return prvIPurgeInstance.GetPurgeLinesNumber();
    }

    public int pubGetPurgeDrivesNumber()
    {
        return prvIPurgeInstance.GetPurgeDrivesNumber();
    }

    public string pubGetPurgeDriveName(int DriveNumber)
    {
        return prvIPurgeInstance.GetPurgeDriveName(DriveNumber); 
    }

    public int pubGetPurgeDriveUsedSpace(int DriveNumber)
    {
        return prvIPurgeInstance.GetPurgeDriveUsedSpace(DriveNumber);
    }
    public int pubGetPurgeDriveFreeSpace(int DriveNumber)
    {
        return prvIPurgeInstance.GetPurgeDriveFreeSpace(DriveNumber);
    }

    public int pubGetPurgeDriveSize(int DriveNumber)
    {
        return prvIPurgeInstance.GetPurgeDriveSize(DriveNumber);
    }
    /// <summary>
    /// Line getters take a channel and a line number together, unlike the drive getters, which take
    /// only a DriveNumber.
    /// </summary>
    public int pubGetLineUsedSpace(int ChannelNumber, int LineNumber)
    {
        return prvIPurgeInstance.GetLineUsedSpace(ChannelNumber, LineNumber);
    }
    public string pubGetLineStoragePathSettingName(int ChannelNumber, int LineNumber)
    {
        return prvIPurgeInstance.GetLineStoragePathSettingName(ChannelNumber, LineNumber);
    }
    public int pubGetLineAllocSpace(int ChannelNumber, int LineNumber)
    {
        return prvIPurgeInstance.GetLineAllocSpace(ChannelNumber, LineNumber);
    }

	/// <summary>
	/// The path string comes back from the COM instance as is, with no check on DriveNumber here.
	/// </summary>
	public string pubGetStoragePath(int DriveNumber)
	{
		return prvIPurgeInstance.GetStoragePath(DriveNumber);
	}

	public string pubGetStoragePathSettingName(int DriveNumber)
	{
		return prvIPurgeInstance.GetStoragePathSettingName(DriveNumber);
	}

    public int pubGetAllocSpace(int DriveNumber)
    {
        return prvIPurgeInstance.GetAllocSpace(DriveNumber);
    }
    public int pubGetMinDriveFreeSpace(int DriveNumber)
    {
        return prvIPurgeInstance.GetMinDriveFreeSpace(DriveNumber);
    }

	#endregion
	
    #region Interface pubSet

    /// <summary>
    /// Start and Stop only drive the COM instance and leave every event subscription as it is.
    /// </summary>
    public void pubStart()
    {
        prvIPurgeInstance.Start();
    }
    public void pubStop()
    {
        prvIPurgeInstance.Stop();
    }

	#endregion

	#region Interface pubPublish

    /// <summary>
    /// Callback from the purge side. Args are built only when a subscriber exists. Each subscriber
    /// is called in turn, and one that throws is unsubscribed, so the others still get the event
    /// and a failed subscriber never reaches the caller.
    /// </summary>
    public void pubPurgeLineEventHandler(int parChannelNumber, int parLineNumber, int parUsedDiskSpace)
    {
        if (dlgPurgeLine != null)
        {
            // Create event 
            PurgePluginTypes.PurgeLineEventArgs locEvent = new PurgePluginTypes.PurgeLineEventArgs();

            // The fields are copied one to one from the COM parameters, and this one args object
            // goes to every subscriber of this raise.
            locEvent.pubChannelNumber = parChannelNumber;
            locEvent.pubLineNumber = parLineNumber;
            locEvent.pubUsedDiskSpace = parUsedDiskSpace;

            // GetInvocationList returns a snapshot array, so removing a failed handler inside the
            // loop does not disturb the iteration; the removal only affects later raises.
            foreach (PurgePluginTypes.dlgPurgeLineEvent locHandler in dlgPurgeLine.GetInvocationList())
            {
                try
                {
                    // A throwing handler, such as a PurgeReflection relay whose own event has no
                    // subscriber, is removed here and gets no further line events until it
                    // subscribes again.
                    locHandler(locEvent);
                }
                catch (Exception)
                { dlgPurgeLine -= locHandler; }
            }
        }
    }
    /// <summary>
    /// Same pattern for drive events; the args carry the drive string, channel, and used and free
    /// space exactly as the COM side passed them.
    /// </summary>
    public void pubPurgeDriveEventHandler(string parDrive, int parChannelNumber, int parUsedDiskSpace, int parFreeDiskSpace)
    {
        if (dlgPurgeDrive != null)
        {
            // Create event 
            PurgePluginTypes.PurgeDriveEventArgs locEvent = new PurgePluginTypes.PurgeDriveEventArgs();

            locEvent.pubDrive = parDrive;
            locEvent.pubFreeDiskSpace = parFreeDiskSpace;
            locEvent.pubChannelNumber = parChannelNumber;
            locEvent.pubUsedDiskSpace = parUsedDiskSpace;

            foreach (PurgePluginTypes.dlgPurgeDriveEvent locHandler in dlgPurgeDrive.GetInvocationList())
            {
                try
                {
                    locHandler(locEvent);
                }
                catch (Exception)
                { dlgPurgeDrive -= locHandler; }
            }
        }
    }
    public void pubPurgeEventHandler(int parPurge)
    {
        // The COM int becomes a bool: 0 gives false, and any other value, for example 1 or -1,
        // gives true.
        if (dlgPurge != null)
        {
            // Create event 
            PurgePluginTypes.PurgeEventArgs locEvent = new PurgePluginTypes.PurgeEventArgs();

            // Set event fields
            if (parPurge == 0) locEvent.pubPurge = false;
            else locEvent.pubPurge = true;

            foreach (PurgePluginTypes.dlgPurgeEvent locHandler in dlgPurge.GetInvocationList())
            {
                try
                {
                    locHandler(locEvent);
                }
                catch (Exception)
                { dlgPurge -= locHandler; }
            }
        }
    }

    /// <summary>
    /// Same pattern as the line and drive handlers: skipped when nobody is subscribed, and a
    /// handler that throws is unsubscribed.
    /// </summary>
    public void pubPurgeDrivesNumberEventHandler(int parPurgeDrivesNumber)
    {
        if (dlgPurgeDrivesNumber != null)
        {
            // Create event 
            PurgePluginTypes.PurgeDrivesNumberEventArgs locEvent = new PurgePluginTypes.PurgeDrivesNumberEventArgs();

            // Set event fields
            locEvent.pubPurgeDrivesNumber = parPurgeDrivesNumber;

            // Snapshot iteration as in the other handlers, so one throwing subscriber does not
            // stop the rest from getting the new drive count.
            foreach (PurgePluginTypes.dlgPurgeDrivesNumberEvent locHandler in dlgPurgeDrivesNumber.GetInvocationList())
            {
                try
                {
                    locHandler(locEvent);
                }
                catch (Exception)
                { dlgPurgeDrivesNumber -= locHandler; }
            }
        }
    }
    /// <summary>
    /// Mirrors the drives-number handler for the line count, which is available both as this event
    /// and through pubGetPurgeLinesNumber.
    /// </summary>
    public void pubPurgeLinesNumberEventHandler(int parPurgeLinesNumber)
    {
        if (dlgPurgeLinesNumber != null)
        {
            // Create event 
            PurgePluginTypes.PurgeLinesNumberEventArgs locEvent = new PurgePluginTypes.PurgeLinesNumberEventArgs();

            // Set event fields
            locEvent.pubPurgeLinesNumber = parPurgeLinesNumber;

            foreach (PurgePluginTypes.dlgPurgeLinesNumberEvent locHandler in dlgPurgeLinesNumber.GetInvocationList())
            {
                try
                {
                    locHandler(locEvent);
                }
                catch (Exception)
                { dlgPurgeLinesNumber -= locHandler; }
            }
        }
    }

	#endregion

    } //class RemotePurgeServer 

    /// <summary>
    /// Reflect on .Net Remoting
    /// </summary>
    public class PurgeReflection : System.MarshalByRefObject, PurgePluginTypes.IPurgeEvent, PurgePluginTypes.IPurgeControl
    {
        #region Events Invocation

        /// <summary>
        /// Each field holds the delegates that PurgePluginConnection adds through its proxy, and
        /// the relays below invoke them one by one.
        /// </summary>
        public event PurgePluginTypes.dlgPurgeEvent dlgPurge;
        public event PurgePluginTypes.dlgPurgeLineEvent dlgPurgeLine;
        public event PurgePluginTypes.dlgPurgeDriveEvent dlgPurgeDrive;
        public event PurgePluginTypes.dlgPurgeDrivesNumberEvent dlgPurgeDrivesNumber;
        public event PurgePluginTypes.dlgPurgeLinesNumberEvent dlgPurgeLinesNumber;

        #endregion Events Invocation

        #region Event Handling

        /// <summary>
        /// These relays call each client in turn; a client that cannot be reached is unsubscribed,
        /// so the others still get the event. An event with no subscriber throws
        /// NullReferenceException back to RemotePurgeServer, which unsubscribes the relay until the
        /// next pubStartMonitoring.
        /// </summary>
        public void pubPurgeEvent(PurgePluginTypes.PurgeEventArgs locEvent)
        {
            // This function gets called on the event sink (ie
            // app domain of the remoted client) from the client
            // class that raised the event. 
            foreach (PurgePluginTypes.dlgPurgeEvent locHandler in dlgPurge.GetInvocationList())
            {
                try { locHandler(locEvent); }
                catch (Exception) { dlgPurge -= locHandler; }
            }
        }

        public void pubPurgeLineEvent(PurgePluginTypes.PurgeLineEventArgs locEvent)
        {
            foreach (PurgePluginTypes.dlgPurgeLineEvent locHandler in dlgPurgeLine.GetInvocationList())
            {
                try { locHandler(locEvent); }
                catch (Exception) { dlgPurgeLine -= locHandler; }
            }
        }

        public void pubPurgeDriveEvent(PurgePluginTypes.PurgeDriveEventArgs locEvent)
        {
            foreach (PurgePluginTypes.dlgPurgeDriveEvent locHandler in dlgPurgeDrive.GetInvocationList())
            {
                try { locHandler(locEvent); }
                catch (Exception) { dlgPurgeDrive -= locHandler; }
            }
        }
        public void pubPurgeDrivesNumberEvent(PurgePluginTypes.PurgeDrivesNumberEventArgs locEvent)
        {
            foreach (PurgePluginTypes.dlgPurgeDrivesNumberEvent locHandler in dlgPurgeDrivesNumber.GetInvocationList())
            {
                try { locHandler(locEvent); }
                catch (Exception) { dlgPurgeDrivesNumber -= locHandler; }
            }
        }
        public void pubPurgeLinesNumberEvent(PurgePluginTypes.PurgeLinesNumberEventArgs locEvent)
        {
            foreach (PurgePluginTypes.dlgPurgeLinesNumberEvent locHandler in dlgPurgeLinesNumber.GetInvocationList())
            {
                try { locHandler(locEvent); }
                catch (Exception) { dlgPurgeLinesNumber -= locHandler; }
            }
        }

        #endregion Events Invocation
  
        #region Interface pubSet

        /// <summary>
        /// Adds the five relays to the static RemotePurgeServer's events. Nothing prevents a
        /// repeat: calling this twice subscribes each relay twice, so every event is relayed twice.
        /// </summary>
        public void pubStartMonitoring()
        {
            // Subscribe to the RemotePurgeServer's event. 
            RemotePurgeServer.pubRemotePurgeServer.dlgPurge += new PurgePluginTypes.dlgPurgeEvent(this.pubPurgeEvent);
            RemotePurgeServer.pubRemotePurgeServer.dlgPurgeLine += new PurgePluginTypes.dlgPurgeLineEvent(this.pubPurgeLineEvent);
            RemotePurgeServer.pubRemotePurgeServer.dlgPurgeDrive += new PurgePluginTypes.dlgPurgeDriveEvent(this.pubPurgeDriveEvent);
            RemotePurgeServer.pubRemotePurgeServer.dlgPurgeDrivesNumber += new PurgePluginTypes.dlgPurgeDrivesNumberEvent(this.pubPurgeDrivesNumberEvent);
            RemotePurgeServer.pubRemotePurgeServer.dlgPurgeLinesNumber += new PurgePluginTypes.dlgPurgeLinesNumberEvent(this.pubPurgeLinesNumberEvent);
        }

        /// <summary>
        /// A new delegate removes the matching subscription because delegates compare equal by
        /// target and method. Removing one that is absent, such as a relay already dropped after a
        /// failure, changes nothing, and each removal has its own try so one failure does not skip
        /// the rest.
        /// </summary>
        public void pubStopMonitoring()
        {
            try
            {   // Unsubscribe to the PurgeServer event
                RemotePurgeServer.pubRemotePurgeServer.dlgPurge -= new PurgePluginTypes.dlgPurgeEvent(this.pubPurgeEvent);
            }
            catch { 
                // Don't bother - remoting connection probably broken.
            }

            try
            {   // Unsubscribe to the PurgeServer event
                RemotePurgeServer.pubRemotePurgeServer.dlgPurgeLine -= new PurgePluginTypes.dlgPurgeLineEvent(this.pubPurgeLineEvent);
            }
            catch { 
                // Don't bother - remoting connection probably broken.
            }
            try
            {   // Unsubscribe to the PurgeServer event
                RemotePurgeServer.pubRemotePurgeServer.dlgPurgeDrive -= new PurgePluginTypes.dlgPurgeDriveEvent(this.pubPurgeDriveEvent);
            }
            catch { 
                // Don't bother - remoting connection probably broken.
            }
            try
            {   // Unsubscribe to the PurgeServer event
                RemotePurgeServer.pubRemotePurgeServer.dlgPurgeDrivesNumber -= new PurgePluginTypes.dlgPurgeDrivesNumberEvent(this.pubPurgeDrivesNumberEvent);
            }
            catch
            {
                // Don't bother - remoting connection probably broken.
            }
            try
            {   // Unsubscribe to the PurgeServer event
                RemotePurgeServer.pubRemotePurgeServer.dlgPurgeLinesNumber -= new PurgePluginTypes.dlgPurgeLinesNumberEvent(this.pubPurgeLinesNumberEvent);
            }
            catch
            {
                // Don't bother - remoting connection probably broken.
            }
        }
 
        #endregion Interface pubSet

        #region Interface pubGet

        /// <summary>
        /// Clients must call it by this name; it forwards to pubGetPurgeDriveName.
        /// </summary>
        public string pubGetGetPurgeDriveName(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetPurgeDriveName(DriveNumber);
        }
        /// <summary>
        /// Every getter here runs on the server side against the static RemotePurgeServer and
        /// returns the COM value unchanged, passing arguments on without checks.
        /// </summary>
        public int pubGetPurgeDriveUsedSpace(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetPurgeDriveUsedSpace(DriveNumber);
        }
        public int pubGetPurgeDriveFreeSpace(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetPurgeDriveFreeSpace(DriveNumber);
        }
        public int pubGetPurgeDriveSize(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetPurgeDriveSize(DriveNumber);
        }
        public int pubGetLineUsedSpace(int ChannelNumber, int LineNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetLineUsedSpace(ChannelNumber,LineNumber);
        }
        public string pubGetLineStoragePathSettingName(int ChannelNumber, int LineNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetLineStoragePathSettingName(ChannelNumber, LineNumber);
        }
        public int pubGetLineAllocSpace(int ChannelNumber, int LineNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetLineAllocSpace(ChannelNumber, LineNumber);
        }
        /// <summary>
        /// PurgePluginConnection.pubCheckConnection calls this as its probe, so any failure here,
        /// remote or from the COM object, makes that check return false.
        /// </summary>
        public int pubGetPurgeLinesNumber()
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetPurgeLinesNumber();
        }
        public int pubGetPurgeDrivesNumber()
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetPurgeDrivesNumber();
        }
        public string pubGetStoragePath(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetStoragePath(DriveNumber);
        }
        public string pubGetStoragePathSettingName(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetStoragePathSettingName(DriveNumber);
        }
        public int pubGetAllocSpace(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetAllocSpace(DriveNumber);
        }
        public int pubGetMinDriveFreeSpace(int DriveNumber)
        {
            return RemotePurgeServer.pubRemotePurgeServer.pubGetMinDriveFreeSpace(DriveNumber);
        }
        #endregion Interface pubGet
    }
}
