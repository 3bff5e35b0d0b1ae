/*
 * Lets managed code drive a COM purge server and receive its events. CPurgeInstanceClass is a
 * creatable COM class whose methods report counts, names, sizes and storage settings for purge
 * drives, channels and lines. Each of these calls passes straight to the COM object as an
 * InternalCall extern. Events use COM connection points: subscribing through IPurgeEvents_Event
 * reaches IPurgeEvents_EventProvider, which finds the connection point on first use, advises one
 * IPurgeEvents_SinkHelper per handler and keeps its cookie. The server then calls the sink's
 * IPurgeEvents methods, which forward to the stored delegate, and removing the last sink releases
 * the connection point so the next subscription starts over.
 */
namespace PurgeServer
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    #pragma warning disable 1591

    /// <summary>
    ///CPurgeInstanceClass Coclass wrapper class
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B877CCFF-1A16-41FF-A460-42FFAF0C5ADA")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("PurgeServer.IPurgeEvents\0\0")]
    public class CPurgeInstanceClass : IPurgeInstance, CPurgeInstance, IPurgeEvents_Event {
        
        /// <summary>
        ///The following methods were inherited from the IPurgeInstance interface.
        ///</summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void Start();

        /// <summary>
        /// Each dispatch id in this class equals the one on the same method of IPurgeInstance, and
        /// callers that bind late through IDispatch go by that number, so a renumbering here must
        /// match both the interface and the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void Stop();

        /// <summary>
        /// The count comes back as a 32-bit signed int; its unit and range are set by the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern int GetPurgeLinesNumber();

        /// <summary>
        /// Nothing here ties this count to the numbers accepted by the drive methods below; any
        /// bound check is the server's.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern int GetPurgeDrivesNumber();

        /// <summary>
        /// The server returns a BSTR, which the interop marshaller copies into a managed string and
        /// then frees, so the caller never owns native memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetPurgeDriveName([In] int parPurgeDriveNumber);

        /// <summary>
        /// Used space for the drive numbered parPurgeDriveNumber, passed through as an int with no
        /// managed range check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern int GetPurgeDriveUsedSpace([In] int parPurgeDriveNumber);

        /// <summary>
        /// Free space for a drive, read from the server on each call rather than cached on the
        /// managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern int GetPurgeDriveFreeSpace([In] int parPurgeDriveNumber);

        /// <summary>
        /// Drive size as an int; the server decides what a drive number outside its count returns
        /// or raises.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern int GetPurgeDriveSize([In] int parPurgeDriveNumber);

        /// <summary>
        /// Used space for one line, addressed by the pair of channel number and line number in that
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern int GetLineUsedSpace([In] int parChannelNumber, [In] int parLineNumber);

        /// <summary>
        /// Storage path for a channel, copied from a BSTR into a managed string like
        /// GetPurgeDriveName.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetStoragePath([In] int parChannelNumber);

        /// <summary>
        /// Allocated space for a whole channel; GetLineAllocSpace gives the per-line figure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern int GetAllocSpace([In] int parChannelNumber);

        /// <summary>
        /// Minimum free drive space kept for a channel, as reported by the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int GetMinDriveFreeSpace([In] int parChannelNumber);

        /// <summary>
        /// Returns the name of the setting that holds a channel's storage path, not the path
        /// itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetStoragePathSettingName([In] int parChannelNumber);

        /// <summary>
        /// Per-line form of GetStoragePathSettingName, taking the channel number before the line
        /// number.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetLineStoragePathSettingName([In] int parChannelNumber, [In] int parLineNumber);

        /// <summary>
        /// Allocated space for a single line, taking the same channel-then-line pair as
        /// GetLineUsedSpace.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern int GetLineAllocSpace([In] int parChannelNumber, [In] int parLineNumber);

        /// <summary>
        /// These extern events come from IPurgeEvents_Event; through ComSourceInterfaces and the
        /// ComEventInterface on that interface, the runtime routes add and remove to
        /// IPurgeEvents_EventProvider.
        /// </summary>
        public virtual extern event IPurgeEvents_PurgeLineEventHandler PurgeLine;

        /// <summary>
        /// Subscribing here leads to add_PurgeDrive on the provider, which advises a new sink on
        /// the connection point.
        /// </summary>
        public virtual extern event IPurgeEvents_PurgeDriveEventHandler PurgeDrive;

        /// <summary>
        /// The handler receives the single int that the server passes with IPurgeEvents.Purge.
        /// </summary>
        public virtual extern event IPurgeEvents_PurgeEventHandler Purge;

        /// <summary>
        /// Raised with the new drive count; each handler gets its own sink and cookie.
        /// </summary>
        public virtual extern event IPurgeEvents_PurgeDrivesNumberEventHandler PurgeDrivesNumber;

        /// <summary>
        /// Raised with the new line count; removing a handler unadvises the sink that holds it.
        /// </summary>
        public virtual extern event IPurgeEvents_PurgeLinesNumberEventHandler PurgeLinesNumber;
    }

    /// <summary>
    ///Sink helper class for event interface IPurgeEvents
    ///</summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IPurgeEvents_SinkHelper : IPurgeEvents {

        /// <summary>
        ///Collection of event handlers for IPurgeLineEventHandler event handlers
        ///</summary>
        public IPurgeEvents_PurgeLineEventHandler m_PurgeLineDelegate;
        
        /// <summary>
        ///Collection of event handlers for IPurgeDriveEventHandler event handlers
        ///</summary>
        public IPurgeEvents_PurgeDriveEventHandler m_PurgeDriveDelegate;
        
        /// <summary>
        ///Collection of event handlers for IPurgeEventHandler event handlers
        ///</summary>
        public IPurgeEvents_PurgeEventHandler m_PurgeDelegate;
        
        /// <summary>
        ///Collection of event handlers for IPurgeDrivesNumberEventHandler event handlers
        ///</summary>
        public IPurgeEvents_PurgeDrivesNumberEventHandler m_PurgeDrivesNumberDelegate;
        
        /// <summary>
        ///Collection of event handlers for IPurgeLinesNumberEventHandler event handlers
        ///</summary>
        public IPurgeEvents_PurgeLinesNumberEventHandler m_PurgeLinesNumberDelegate;
        
        /// <summary>
        ///Event cookie
        ///</summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The arguments arrive in the order of IPurgeEvents.PurgeLine: channel number, line
        /// number, used disk space.
        /// </summary>
        public void PurgeLine(int parChannelNumber, int parLineNumber, int parUsedDiskSpace) {
            // Every advised sink receives every callback on the connection point, but a sink is
            // built for one event only. A sink made for another event reaches here with this field
            // null, and the check turns the call into a no-op.
            if ((this.m_PurgeLineDelegate != null)) {
                // A handler's exception is not caught here and leaves this method back toward the
                // COM caller.
                this.m_PurgeLineDelegate.Invoke(parChannelNumber, parLineNumber, parUsedDiskSpace);
            }
        }
        
        /// <summary>
        /// The arguments follow IPurgeEvents.PurgeDrive: drive as a string, channel number, used disk
        /// space, free disk space.
        /// </summary>
        public void PurgeDrive(string parDrive, int parChannelNumber, int parUsedDiskSpace, int parFreeDiskSpace) {
            // Null for any sink that was not created through add_PurgeDrive.
            if ((this.m_PurgeDriveDelegate != null)) {
                // parDrive has already been turned from a BSTR into a managed string by the time
                // the handler runs.
                this.m_PurgeDriveDelegate.Invoke(parDrive, parChannelNumber, parUsedDiskSpace, parFreeDiskSpace);
            }
        }
        
        /// <summary>
        /// parPurge is the value of IPurgeEvents.Purge, passed on unchanged.
        /// </summary>
        public void Purge(int parPurge) {
            // As with the other callbacks, only the sink made by add_Purge has a non-null field
            // here.
            if ((this.m_PurgeDelegate != null)) {
                // The handler receives the server's value without change or validation.
                this.m_PurgeDelegate.Invoke(parPurge);
            }
        }
        
        /// <summary>
        /// parPurgeDrivesNumber is the new drive count from IPurgeEvents.PurgeDrivesNumber.
        /// </summary>
        public void PurgeDrivesNumber(int parPurgeDrivesNumber) {
            // Null unless this sink came from add_PurgeDrivesNumber.
            if ((this.m_PurgeDrivesNumberDelegate != null)) {
                // Forwards the count unchanged; no state is kept between calls.
                this.m_PurgeDrivesNumberDelegate.Invoke(parPurgeDrivesNumber);
            }
        }
        
        /// <summary>
        /// parPurgeLinesNumber is the new line count from IPurgeEvents.PurgeLinesNumber.
        /// </summary>
        public void PurgeLinesNumber(int parPurgeLinesNumber) {
            // Null unless this sink came from add_PurgeLinesNumber.
            if ((this.m_PurgeLinesNumberDelegate != null)) {
                // Forwards the line count to the single stored handler.
                this.m_PurgeLinesNumberDelegate.Invoke(parPurgeLinesNumber);
            }
        }
        
        /// <summary>
        /// Internal, so sinks are created only by the provider in this assembly; the provider sets
        /// one delegate field and the cookie right after this.
        /// </summary>
        internal IPurgeEvents_SinkHelper() {
            // The cookie stays 0 until Advise returns the real one in the add methods.
            this.m_dwCookie = 0;
            // All five delegates start null, so every callback is a no-op until the provider fills
            // exactly one field.
            this.m_PurgeLineDelegate = null;
            this.m_PurgeDriveDelegate = null;
            this.m_PurgeDelegate = null;
            this.m_PurgeDrivesNumberDelegate = null;
            this.m_PurgeLinesNumberDelegate = null;
        }
    }
    
    /// <summary>
    ///Event interface IPurgeEvents
    ///</summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("919151F1-5AAA-436F-A0BC-34B63AACB3A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPurgeEvents {

        /// <summary>
        ///Interface IPurgeEvents 
        ///</summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PurgeLine([In] int parChannelNumber, [In] int parLineNumber, [In] int parUsedDiskSpace);
        
        /// <summary>
        ///Interface IPurgeEvents 
        ///</summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PurgeDrive([In, MarshalAs(UnmanagedType.BStr)] string parDrive, [In] int parChannelNumber, [In] int parUsedDiskSpace, [In] int parFreeDiskSpace);
        
        /// <summary>
        ///Interface IPurgeEvents 
        ///</summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Purge([In] int parPurge);
        
        /// <summary>
        ///Interface IPurgeEvents 
        ///</summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PurgeDrivesNumber([In] int parPurgeDrivesNumber);
        
        /// <summary>
        ///Interface IPurgeEvents 
        ///</summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PurgeLinesNumber([In] int parPurgeLinesNumber);
    }
    
    /// <summary>
    ///Delegate declaration for Events defined in interface IPurgeEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void IPurgeEvents_PurgeLineEventHandler([In] int parChannelNumber, [In] int parLineNumber, [In] int parUsedDiskSpace);
    
    /// <summary>
    ///Delegate declaration for Events defined in interface IPurgeEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void IPurgeEvents_PurgeDriveEventHandler([In, MarshalAs(UnmanagedType.BStr)] string parDrive, [In] int parChannelNumber, [In] int parUsedDiskSpace, [In] int parFreeDiskSpace);
    
    /// <summary>
    ///Delegate declaration for Events defined in interface IPurgeEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void IPurgeEvents_PurgeEventHandler([In] int parPurge);
    
    /// <summary>
    ///Delegate declaration for Events defined in interface IPurgeEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void IPurgeEvents_PurgeDrivesNumberEventHandler([In] int parPurgeDrivesNumber);
    
    /// <summary>
    ///Delegate declaration for Events defined in interface IPurgeEvents
    ///</summary>
    [ComVisible(false)]
    public delegate void IPurgeEvents_PurgeLinesNumberEventHandler([In] int parPurgeLinesNumber);
    
    /// <summary>
    ///Event source class for interface IPurgeEvents
    ///</summary>
    internal sealed partial class IPurgeEvents_EventProvider : IPurgeEvents_Event, IDisposable {

        /// <summary>
        ///Weak reference to ConnectionPointContainer
        ///</summary>
        private WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        ///List of sinkHelpers in a ConnectionPoint
        ///</summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        ///ConnectionPoint for the event interface
        ///</summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        ///Initializes ConnectionPoint and SinkHelpers
        ///</summary>
        private void Init() {
            // Filled by FindConnectionPoint through its out parameter.
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            Guid tempGuid = default(System.Guid);
            // The interface id given to FindConnectionPoint is built from these sixteen bytes in
            // the Guid byte-array layout.
            tempGuid = new System.Guid(new byte[] { 241, 81, 145, 145, 170, 90, 111, 67, 160, 188, 52, 182, 58, 172, 179, 168 });
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tempGuid, out tempConnectionPoint);
            // The add methods call Advise on this right after Init, so a failed lookup surfaces at
            // the first subscription.
            this.m_ConnectionPoint = tempConnectionPoint;
            // A fresh list each time, because removing the last sink sets both this list and the
            // connection point to null.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        ///Add PurgeLine Event handler
        ///</summary>
        public void add_PurgeLine(IPurgeEvents_PurgeLineEventHandler eventSink) {
            // One lock on the provider serializes all ten add and remove methods, since they share
            // one connection point and one sink list.
            lock (this) {
                // A null connection point means no sink is advised, either at first use or after
                // the last removal, so Init runs again.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Each subscription gets its own sink, even when the same handler is added twice.
                IPurgeEvents_SinkHelper sinkHelper = new IPurgeEvents_SinkHelper();
                int tempInt = 0;
                // Advise hands the sink to the server and returns a cookie; if it throws, the sink
                // is never added to the list and the lock is released.
                this.m_ConnectionPoint.Advise(sinkHelper, out tempInt);
                // The cookie is what Unadvise needs in remove_PurgeLine; without it the sink could
                // not be detached.
                sinkHelper.m_dwCookie = tempInt;
                // Combining with the still-null field gives back eventSink itself. So each sink carries
                // exactly one handler for exactly one event, and the other four delegate fields
                // stay null.
                sinkHelper.m_PurgeLineDelegate = ((IPurgeEvents_PurgeLineEventHandler)(System.Delegate.Combine(sinkHelper.m_PurgeLineDelegate, eventSink)));
                // The sink is listed only after a successful Advise, so every listed sink has a
                // valid cookie.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        ///Remove PurgeLine Event handler
        ///</summary>
        public void remove_PurgeLine(IPurgeEvents_PurgeLineEventHandler eventSink) {
            // Takes the same lock as the add methods, so a sink cannot be added while the list is
            // being searched or cleared.
            lock (this) {
                // A null list means nothing is advised, so removing a handler that was never
                // added, or removing twice, does nothing.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Captured before any removal; the loop breaks right after RemoveAt, so the
                    // stale count is never used to index again.
                    int intCount = this.m_aEventSinkHelpers.Count;
                    // Sinks are searched in the order they were added, so the oldest match is the
                    // one removed.
                    for (int intIndex = 0; (intIndex < intCount); intIndex = (intIndex + 1)) {
                        IPurgeEvents_SinkHelper sinkHelper = ((IPurgeEvents_SinkHelper)(this.m_aEventSinkHelpers[intIndex]));
                        // Delegate.Equals matches on target and method, so a separately built
                        // delegate for the same method and object still matches. Only the first
                        // match goes: after adding h twice, one removal leaves the second sink
                        // advised and h still called once per event.
                        if (((sinkHelper.m_PurgeLineDelegate != null) 
                                    && (sinkHelper.m_PurgeLineDelegate.Equals(eventSink) == true))) {
                            // Taken off the list before Unadvise, so if Unadvise throws, the sink
                            // is no longer listed but may still be advised on the server.
                            this.m_aEventSinkHelpers.RemoveAt(intIndex);
                            // Uses the cookie stored by add_PurgeLine to detach only this sink.
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // intCount is the length before removal, so 1 means the list has just
                            // become empty.
                            if ((intCount == 1)) {
                                // Releases the provider's reference to the connection point's
                                // runtime wrapper, so later calls through it would fail; this is
                                // why the field is nulled next.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Nulling both fields puts the provider back in its starting
                                // state, so the next add calls Init.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Stops after one sink, which keeps the removal to a single
                            // subscription and keeps the index valid.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///Add PurgeDrive Event handler
        ///</summary>
        public void add_PurgeDrive(IPurgeEvents_PurgeDriveEventHandler eventSink) {
            // As in add_PurgeLine, the lock covers lazy Init, Advise and the list update as one
            // step.
            lock (this) {
                // Shares the connection point with the other four events, so an existing PurgeLine
                // subscription means no new Init here.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // A new sink whose only non-null field will be the PurgeDrive delegate.
                IPurgeEvents_SinkHelper sinkHelper = new IPurgeEvents_SinkHelper();
                int tempInt = 0;
                // Advise on the shared connection point; the server now calls this sink for all
                // five callbacks.
                this.m_ConnectionPoint.Advise(sinkHelper, out tempInt);
                // Kept for remove_PurgeDrive to Unadvise this exact sink.
                sinkHelper.m_dwCookie = tempInt;
                // Combining with the null field yields eventSink itself, as in add_PurgeLine.
                sinkHelper.m_PurgeDriveDelegate = ((IPurgeEvents_PurgeDriveEventHandler)(System.Delegate.Combine(sinkHelper.m_PurgeDriveDelegate, eventSink)));
                // Added to the same list that holds sinks for the other events.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        ///Remove PurgeDrive Event handler
        ///</summary>
        public void remove_PurgeDrive(IPurgeEvents_PurgeDriveEventHandler eventSink) {
            // Same lock as every add, so removal and the release of the connection point cannot
            // overlap a subscription.
            lock (this) {
                // Nothing is advised when the list is null, so the call returns without effect.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Count before removal, compared with 1 below to detect the last sink.
                    int intCount = this.m_aEventSinkHelpers.Count;
                    // Sinks for other events sit in the same list and are skipped by the null test
                    // below.
                    for (int intIndex = 0; (intIndex < intCount); intIndex = (intIndex + 1)) {
                        IPurgeEvents_SinkHelper sinkHelper = ((IPurgeEvents_SinkHelper)(this.m_aEventSinkHelpers[intIndex]));
                        // Matches only sinks made by add_PurgeDrive whose handler equals
                        // eventSink.
                        if (((sinkHelper.m_PurgeDriveDelegate != null) 
                                    && (sinkHelper.m_PurgeDriveDelegate.Equals(eventSink) == true))) {
                            // Removing from the list first, then detaching, keeps the list free of
                            // the sink even if Unadvise fails.
                            this.m_aEventSinkHelpers.RemoveAt(intIndex);
                            // Detaches this sink by its cookie; other sinks keep receiving events.
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // True only when this was the last sink of any event, since all five
                            // share the list.
                            if ((intCount == 1)) {
                                // The connection point is released only once no sink of any event
                                // remains.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Forces Init on the next subscription of any event.
                                this.m_ConnectionPoint = null;
                                // A null list makes later removals return at once.
                                this.m_aEventSinkHelpers = null;
                            }
                            // One subscription is removed per call.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///Add Purge Event handler
        ///</summary>
        public void add_Purge(IPurgeEvents_PurgeEventHandler eventSink) {
            // The add methods for Purge, PurgeDrivesNumber and PurgeLinesNumber repeat the
            // PurgeLine steps with a different delegate field.
            lock (this) {
                // Init runs only when no sink of any event is advised.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // One sink per handler, so the server sees one advised object per subscription.
                IPurgeEvents_SinkHelper sinkHelper = new IPurgeEvents_SinkHelper();
                int tempInt = 0;
                // If the server refuses the advise and throws, no sink is listed and the
                // connection point stays as Init left it.
                this.m_ConnectionPoint.Advise(sinkHelper, out tempInt);
                // The cookie is unique to this sink on this connection point.
                sinkHelper.m_dwCookie = tempInt;
                // The single handler for this sink; the other four fields stay null so the sink
                // ignores the other callbacks.
                sinkHelper.m_PurgeDelegate = ((IPurgeEvents_PurgeEventHandler)(System.Delegate.Combine(sinkHelper.m_PurgeDelegate, eventSink)));
                // Listed so remove_Purge can find it by handler.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        ///Remove Purge Event handler
        ///</summary>
        public void remove_Purge(IPurgeEvents_PurgeEventHandler eventSink) {
            // Serialized with the add methods by the shared lock.
            lock (this) {
                // No list means no advised sink, so nothing to remove.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Pre-removal count used for the last-sink test.
                    int intCount = this.m_aEventSinkHelpers.Count;
                    // Stops at the first match.
                    for (int intIndex = 0; (intIndex < intCount); intIndex = (intIndex + 1)) {
                        IPurgeEvents_SinkHelper sinkHelper = ((IPurgeEvents_SinkHelper)(this.m_aEventSinkHelpers[intIndex]));
                        // Equality on target and method, so an equivalent delegate instance also
                        // matches.
                        if (((sinkHelper.m_PurgeDelegate != null) 
                                    && (sinkHelper.m_PurgeDelegate.Equals(eventSink) == true))) {
                            // Drops the sink from the list.
                            this.m_aEventSinkHelpers.RemoveAt(intIndex);
                            // Detaches it from the server by cookie.
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // Last sink of all events removed.
                            if ((intCount == 1)) {
                                // Gives up the reference to the connection point.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Next add will look the connection point up again.
                                this.m_ConnectionPoint = null;
                                // Empty state is marked by a null list, not an empty one.
                                this.m_aEventSinkHelpers = null;
                            }
                            // Ends the search after one match.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///Add PurgeDrivesNumber Event handler
        ///</summary>
        public void add_PurgeDrivesNumber(IPurgeEvents_PurgeDrivesNumberEventHandler eventSink) {
            // Takes the shared lock for the whole subscription.
            lock (this) {
                // Reuses the connection point if any event already holds a sink.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Dedicated sink for this one handler.
                IPurgeEvents_SinkHelper sinkHelper = new IPurgeEvents_SinkHelper();
                int tempInt = 0;
                // Advise can throw; in that case the list is left as it was.
                this.m_ConnectionPoint.Advise(sinkHelper, out tempInt);
                // Stored for the matching Unadvise.
                sinkHelper.m_dwCookie = tempInt;
                // Becomes eventSink, since the field was null.
                sinkHelper.m_PurgeDrivesNumberDelegate = ((IPurgeEvents_PurgeDrivesNumberEventHandler)(System.Delegate.Combine(sinkHelper.m_PurgeDrivesNumberDelegate, eventSink)));
                // Joins the shared sink list.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        ///Remove PurgeDrivesNumber Event handler
        ///</summary>
        public void remove_PurgeDrivesNumber(IPurgeEvents_PurgeDrivesNumberEventHandler eventSink) {
            // Same locking as the other removals.
            lock (this) {
                // Returns at once when nothing is advised.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Count before the removal below.
                    int intCount = this.m_aEventSinkHelpers.Count;
                    // Searches sinks of all events in list order.
                    for (int intIndex = 0; (intIndex < intCount); intIndex = (intIndex + 1)) {
                        IPurgeEvents_SinkHelper sinkHelper = ((IPurgeEvents_SinkHelper)(this.m_aEventSinkHelpers[intIndex]));
                        // Only sinks created for PurgeDrivesNumber have this field set.
                        if (((sinkHelper.m_PurgeDrivesNumberDelegate != null) 
                                    && (sinkHelper.m_PurgeDrivesNumberDelegate.Equals(eventSink) == true))) {
                            // Takes the sink off the list.
                            this.m_aEventSinkHelpers.RemoveAt(intIndex);
                            // Detaches the sink through its cookie.
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // True when the list held only this sink.
                            if ((intCount == 1)) {
                                // Releases the connection point once the list is empty.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Clears it so the next add calls Init.
                                this.m_ConnectionPoint = null;
                                // Clears the list together with the connection point.
                                this.m_aEventSinkHelpers = null;
                            }
                            // At most one subscription per call.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///Add PurgeLinesNumber Event handler
        ///</summary>
        public void add_PurgeLinesNumber(IPurgeEvents_PurgeLinesNumberEventHandler eventSink) {
            // Locks for the lazy Init, Advise and list add.
            lock (this) {
                // Init only when no sink exists yet.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // New sink that will carry only the PurgeLinesNumber handler.
                IPurgeEvents_SinkHelper sinkHelper = new IPurgeEvents_SinkHelper();
                int tempInt = 0;
                // Connects the sink to the server and gets its cookie.
                this.m_ConnectionPoint.Advise(sinkHelper, out tempInt);
                // Kept for Unadvise in remove_PurgeLinesNumber.
                sinkHelper.m_dwCookie = tempInt;
                // Stores the handler in the only field this sink uses.
                sinkHelper.m_PurgeLinesNumberDelegate = ((IPurgeEvents_PurgeLinesNumberEventHandler)(System.Delegate.Combine(sinkHelper.m_PurgeLinesNumberDelegate, eventSink)));
                // Added once Advise has succeeded.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        ///Remove PurgeLinesNumber Event handler
        ///</summary>
        public void remove_PurgeLinesNumber(IPurgeEvents_PurgeLinesNumberEventHandler eventSink) {
            // Shares the lock with every add and remove.
            lock (this) {
                // A null list means no sinks, so this is a no-op.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Length before the removal, used for the last-sink test.
                    int intCount = this.m_aEventSinkHelpers.Count;
                    // Walks the sinks of all five events.
                    for (int intIndex = 0; (intIndex < intCount); intIndex = (intIndex + 1)) {
                        IPurgeEvents_SinkHelper sinkHelper = ((IPurgeEvents_SinkHelper)(this.m_aEventSinkHelpers[intIndex]));
                        // Matches by delegate equality on the PurgeLinesNumber field only.
                        if (((sinkHelper.m_PurgeLinesNumberDelegate != null) 
                                    && (sinkHelper.m_PurgeLinesNumberDelegate.Equals(eventSink) == true))) {
                            // Removes the matched sink from the list.
                            this.m_aEventSinkHelpers.RemoveAt(intIndex);
                            // Detaches it from the server.
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // The list is empty now, so the shared connection point is no longer
                            // needed.
                            if ((intCount == 1)) {
                                // Drops the reference taken in Init.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Lets a later add rebuild it through Init.
                                this.m_ConnectionPoint = null;
                                // Marks the empty state for the null checks in the remove methods.
                                this.m_aEventSinkHelpers = null;
                            }
                            // Stops after removing one subscription.
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The explicit interface events just forward to the add_ and remove_ methods, which hold
        /// the lock and connection-point logic.
        /// </summary>
        event IPurgeEvents_PurgeLineEventHandler IPurgeEvents_Event.PurgeLine { add { add_PurgeLine(value); } remove { remove_PurgeLine(value); } }

        /// <summary>
        /// Routes PurgeDrive subscriptions to add_PurgeDrive and remove_PurgeDrive.
        /// </summary>
        event IPurgeEvents_PurgeDriveEventHandler IPurgeEvents_Event.PurgeDrive { add { add_PurgeDrive(value); } remove { remove_PurgeDrive(value); } }

        /// <summary>
        /// Routes Purge subscriptions to add_Purge and remove_Purge.
        /// </summary>
        event IPurgeEvents_PurgeEventHandler IPurgeEvents_Event.Purge { add { add_Purge(value); } remove { remove_Purge(value); } }

        /// <summary>
        /// Routes PurgeDrivesNumber subscriptions to its provider methods.
        /// </summary>
        event IPurgeEvents_PurgeDrivesNumberEventHandler IPurgeEvents_Event.PurgeDrivesNumber { add { add_PurgeDrivesNumber(value); } remove { remove_PurgeDrivesNumber(value); } }

        /// <summary>
        /// Routes PurgeLinesNumber subscriptions to its provider methods.
        /// </summary>
        event IPurgeEvents_PurgeLinesNumberEventHandler IPurgeEvents_Event.PurgeLinesNumber { add { add_PurgeLinesNumber(value); } remove { remove_PurgeLinesNumber(value); } }

        /// <summary>
        /// RCWObj must implement IConnectionPointContainer, or the cast throws here; the connection
        /// point itself is not looked up until the first add.
        /// </summary>
        public IPurgeEvents_EventProvider(object RCWObj) {
            // Held through a WeakReference, so the provider alone does not keep the wrapper alive;
            // Init reads Target on each lookup.
            this.m_wkConnectionPointContainer = new WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(RCWObj)), false);
        }
        
        /// <summary>
        /// Dispose touches neither the sink list nor the connection point; advised sinks stay
        /// advised until removed.
        /// </summary>
        public void Dispose() {
            // Only suppresses finalization of the provider.
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    ///Interface IPurgeInstance 
    ///</summary>
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
    [Guid("E6AB6202-05B0-4326-B529-80A62D589153")]
    public interface IPurgeInstance {

        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Start();
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetPurgeLinesNumber();
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetPurgeDrivesNumber();
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetPurgeDriveName([In] int parPurgeDriveNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetPurgeDriveUsedSpace([In] int parPurgeDriveNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetPurgeDriveFreeSpace([In] int parPurgeDriveNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetPurgeDriveSize([In] int parPurgeDriveNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetLineUsedSpace([In] int parChannelNumber, [In] int parLineNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetStoragePath([In] int parChannelNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetAllocSpace([In] int parChannelNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetMinDriveFreeSpace([In] int parChannelNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetStoragePathSettingName([In] int parChannelNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetLineStoragePathSettingName([In] int parChannelNumber, [In] int parLineNumber);
        
        /// <summary>
        ///Interface IPurgeInstance 
        ///</summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetLineAllocSpace([In] int parChannelNumber, [In] int parLineNumber);
    }
    /// <summary>
    ///Events of the source interface IPurgeEvents
    ///</summary>
    [ComEventInterface(typeof(IPurgeEvents), typeof(IPurgeEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface IPurgeEvents_Event {
        /// <summary>
        /// Subscribing to this event runs IPurgeEvents_EventProvider.add_PurgeLine, and the
        /// server's IPurgeEvents.PurgeLine then reaches the handler.
        /// </summary>
        event IPurgeEvents_PurgeLineEventHandler PurgeLine;
        /// <summary>
        /// Handlers receive the drive string, channel number, used and free space as
        /// IPurgeEvents.PurgeDrive passes them.
        /// </summary>
        event IPurgeEvents_PurgeDriveEventHandler PurgeDrive;
        /// <summary>
        /// Handlers receive the single int from IPurgeEvents.Purge.
        /// </summary>
        event IPurgeEvents_PurgeEventHandler Purge;
        /// <summary>
        /// Handlers receive the drive count from IPurgeEvents.PurgeDrivesNumber.
        /// </summary>
        event IPurgeEvents_PurgeDrivesNumberEventHandler PurgeDrivesNumber;
        /// <summary>
        /// Handlers receive the line count from IPurgeEvents.PurgeLinesNumber.
        /// </summary>
        event IPurgeEvents_PurgeLinesNumberEventHandler PurgeLinesNumber;
    }

    /// <summary>
    ///Coclass interface of CPurgeInstanceClass
    ///</summary>
    [ComImport()]
    [Guid("E6AB6202-05B0-4326-B529-80A62D589153")]
    [CoClass(typeof(CPurgeInstanceClass))]
    public interface CPurgeInstance : IPurgeInstance, IPurgeEvents_Event {
    }
    #pragma warning restore 1591
}
