/*
 * Connects a COM logger server to .NET handlers. CRealTimeLoggerClass exposes the server's
 * methods, and its events go through IReflectionEvents_EventProvider. Each added handler gets its
 * own IReflectionEvents_SinkHelper, which is advised on one shared connection point and keeps the
 * cookie it gets back. Callbacks from the server land on the sink, which passes them to its one
 * stored delegate. Removing a handler unadvises its sink, and removing the last one releases the
 * connection point and clears the sink list. The next add then looks the connection point up
 * again, so subscribing works again after that.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace LoggerServer
{
    /// <summary>
    /// Receives the server's callbacks on the event interface. It is hidden from type-library
    /// browsers, and ClassInterfaceType.None means COM sees only the IReflectionEvents interface it
    /// implements. Each instance serves one subscription, so normally only one of the delegate
    /// fields below is non-null.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IReflectionEvents_SinkHelper : IReflectionEvents
    {
        /// <summary>
        /// Cookie returned by IConnectionPoint.Advise for this sink. The provider passes it back to
        /// Unadvise, so it must not change while the sink is advised.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Handler for Level callbacks. It stays null unless this sink was created by the Level add
        /// accessor, and the other delegate fields follow the same pattern for their own events.
        /// </summary>
        public IReflectionEvents_LevelEventHandler m_LevelDelegate;

        public IReflectionEvents_TrigerLevelEventHandler m_TrigerLevelDelegate;

        public IReflectionEvents_VoxModeEventHandler m_VoxModeDelegate;

        public IReflectionEvents_ChannelInfoEventHandler m_ChannelInfoDelegate;

        public IReflectionEvents_AllocatedSpaceEventHandler m_AllocatedSpaceDelegate;

        public IReflectionEvents_LocalPathEventHandler m_LocalPathDelegate;

        public IReflectionEvents_LineNameEventHandler m_LineNameDelegate;

        public IReflectionEvents_LevelArrayEventHandler m_LevelArrayDelegate;

        /// <summary>
        /// The server calls every method of the interface on every advised sink. A sink created for
        /// another event therefore still receives Level calls, and the null check below makes it
        /// ignore them.
        /// </summary>
        public void Level(int parChannelNumber, int parLineNumber, int parLevel, double parDBmLevel, int parEnableRecord)
        {
            // Between Advise and the caller setting a delegate, callbacks can reach this sink, and
            // this check drops them instead of throwing a NullReferenceException.
            if (m_LevelDelegate != null)
            {
                // Arguments are passed through in the same order and without any change; the
                // handler runs on whatever thread the server uses to deliver the call.
                m_LevelDelegate(parChannelNumber, parLineNumber, parLevel, parDBmLevel, parEnableRecord);
            }
        }

        /// <summary>
        /// Forwards the trigger level for one line of one channel to the TrigerLevel handler, if
        /// this sink has one.
        /// </summary>
        public void TrigerLevel(int parChannelNumber, int parLineNumber, int parTrigerLevel)
        {
            if (m_TrigerLevelDelegate != null)
            {
                m_TrigerLevelDelegate(parChannelNumber, parLineNumber, parTrigerLevel);
            }
        }

        /// <summary>
        /// The vox mode arrives as a string, already converted from the COM side, and is forwarded
        /// as is.
        /// </summary>
        public void VoxMode(int parChannelNumber, int parLineNumber, string parVoxMode)
        {
            if (m_VoxModeDelegate != null)
            {
                m_VoxModeDelegate(parChannelNumber, parLineNumber, parVoxMode);
            }
        }

        /// <summary>
        /// Channel-level callback with no line number, unlike Level, TrigerLevel, VoxMode and
        /// LineName.
        /// </summary>
        public void ChannelInfo(int parChannelNumber, string parChannelInfo)
        {
            if (m_ChannelInfoDelegate != null)
            {
                m_ChannelInfoDelegate(parChannelNumber, parChannelInfo);
            }
        }

        /// <summary>
        /// DiskLatter arrives as a signed byte and is passed on unchanged.
        /// </summary>
        public void AllocatedSpace(int parChannelNumber, double AllocatedSpace, sbyte DiskLatter)
        {
            // Same guard as the other callbacks: only a sink subscribed to AllocatedSpace forwards
            // this call.
            if (m_AllocatedSpaceDelegate != null)
            {
                m_AllocatedSpaceDelegate(parChannelNumber, AllocatedSpace, DiskLatter);
            }
        }

        /// <summary>
        /// Forwards the local path string for a channel to the LocalPath handler, if one is set.
        /// </summary>
        public void LocalPath(int parChannelNumber, string parLocalPath)
        {
            if (m_LocalPathDelegate != null)
            {
                m_LocalPathDelegate(parChannelNumber, parLocalPath);
            }
        }

        /// <summary>
        /// Forwards the name of one line of one channel to the LineName handler, if one is set.
        /// </summary>
        public void LineName(int parChannelNumber, int parLineNumber, string parLineName)
        {
            if (m_LineNameDelegate != null)
            {
                m_LineNameDelegate(parChannelNumber, parLineNumber, parLineName);
            }
        }

        /// <summary>
        /// parLevel is forwarded as the object the server sent, with no conversion or copy made here.
        /// </summary>
        public void LevelArray(int parChannelNumber, object parLevel)
        {
            // Same guard as the other callbacks, so sinks created for other events ignore
            // level-array calls.
            if (m_LevelArrayDelegate != null)
            {
                m_LevelArrayDelegate(parChannelNumber, parLevel);
            }
        }

        /// <summary>
        /// Internal, so only the event provider creates sinks. The explicit resets match the field
        /// defaults and leave a new sink with no cookie and no handler until AdviseNewSink and the
        /// add accessor fill them in.
        /// </summary>
        internal IReflectionEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_LevelDelegate = null;
            m_TrigerLevelDelegate = null;
            m_VoxModeDelegate = null;
            m_ChannelInfoDelegate = null;
            m_AllocatedSpaceDelegate = null;
            m_LocalPathDelegate = null;
            m_LineNameDelegate = null;
            m_LevelArrayDelegate = null;
        }
    }
    /// <summary>
    /// Implements the event add and remove accessors for the server's event interface. It uses one
    /// sink per handler and holds a single connection point while at least one sink is advised.
    /// Every member that touches the sink list or the connection point does so under lock(this).
    /// </summary>
    internal sealed class IReflectionEvents_EventProvider : IReflectionEvents_Event, IDisposable
    {
        /// <summary>
        /// Weak, so the provider does not keep the server object alive. Init reads it only when the
        /// connection point has to be looked up again.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;

        /// <summary>
        /// Sinks that are currently advised, in the order they were added. It is null before the
        /// first add and again after the last removal, and the remove accessors treat null as
        /// "nothing to remove".
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Shared by all sinks. It is null until the first add, and again after UnadviseSinkAt
        /// releases it for the last sink.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point for the event interface on the server object, then starts
        /// a fresh, empty sink list. It runs again whenever a handler is added after all sinks were
        /// removed.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // Identifier of the event interface, passed to FindConnectionPoint below.
            Guid eventsGuid = new Guid(new byte[] { 182, 209, 219, 119, 172, 172, 104, 72, 165, 27, 13, 161, 15, 161, 99, 208 });
            // If the server object has already been collected, Target is null and the call on the
            // next line throws, so Init depends on the server object still being alive.
            IConnectionPointContainer container = (IConnectionPointContainer)m_wkConnectionPointContainer.Target;
            // Asks the container for the connection point that delivers this interface's calls;
            // the result replaces any earlier connection point.
            container.FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // The list is created only here. The add accessors call Add right after AdviseNewSink,
            // and that relies on Init having run at least once since the last full release.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Creates and advises a sink but does not store it. The caller sets the delegate and adds
        /// the sink to the list, both under the same lock.
        /// </summary>
        private IReflectionEvents_SinkHelper AdviseNewSink()
        {
            // Lazy set-up: the first handler, or the first one after a full release, triggers
            // Init.
            if (m_ConnectionPoint == null)
            {
                Init();
            }
            IReflectionEvents_SinkHelper sink = new IReflectionEvents_SinkHelper();
            int cookie = 0;
            // If Advise throws, the sink is never returned or listed, so no cookie is left behind
            // for it.
            m_ConnectionPoint.Advise(sink, out cookie);
            sink.m_dwCookie = cookie;
            return sink;
        }

        /// <summary>
        /// Removes the sink at index from the list and unadvises it using its cookie. count is the
        /// list size before removal and decides whether this was the last sink.
        /// </summary>
        private void UnadviseSinkAt(int index, int count)
        {
            IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[index];
            m_aEventSinkHelpers.RemoveAt(index);
            m_ConnectionPoint.Unadvise(sink.m_dwCookie);
            // For example, with two handlers, the first removal passes count 2 and keeps the
            // connection point, and the second passes count 1, so it releases the connection point
            // and nulls both fields.
            if (count <= 1)
            {
                // Drops the runtime wrapper's reference to the connection point; the field is then
                // cleared so Init fetches a new one.
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }

        /// <summary>
        /// Every add creates a new sink, so adding the same delegate twice advises two sinks, and
        /// the server then reaches it twice per callback.
        /// </summary>
        public event IReflectionEvents_LevelEventHandler Level
        {
            add
            {
                // Locking on the provider serializes adds, removes and Dispose, which all read or
                // change the sink list and the connection point.
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_LevelDelegate = value;
                    // Listed only after Advise succeeded and its cookie was stored, so every
                    // listed sink can be unadvised.
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    // Nothing was ever added, or everything was removed, so the remove is a no-op.
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    // Captured once; UnadviseSinkAt uses it to tell whether this sink is the last
                    // one.
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate equality matches the same target and method. Only the first
                        // matching sink is removed, so a handler added twice needs two removes.
                        if (sink.m_LevelDelegate != null && sink.m_LevelDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            // Required: the list has just shrunk and the captured count is stale,
                            // so continuing the loop could index past the end.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to the TrigerLevel delegate field.
        /// </summary>
        public event IReflectionEvents_TrigerLevelEventHandler TrigerLevel
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_TrigerLevelDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_TrigerLevelDelegate != null && sink.m_TrigerLevelDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to VoxMode handlers.
        /// </summary>
        public event IReflectionEvents_VoxModeEventHandler VoxMode
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_VoxModeDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_VoxModeDelegate != null && sink.m_VoxModeDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to ChannelInfo handlers.
        /// </summary>
        public event IReflectionEvents_ChannelInfoEventHandler ChannelInfo
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_ChannelInfoDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_ChannelInfoDelegate != null && sink.m_ChannelInfoDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to AllocatedSpace handlers.
        /// </summary>
        public event IReflectionEvents_AllocatedSpaceEventHandler AllocatedSpace
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_AllocatedSpaceDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_AllocatedSpaceDelegate != null && sink.m_AllocatedSpaceDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to LocalPath handlers.
        /// </summary>
        public event IReflectionEvents_LocalPathEventHandler LocalPath
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_LocalPathDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_LocalPathDelegate != null && sink.m_LocalPathDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to LineName handlers.
        /// </summary>
        public event IReflectionEvents_LineNameEventHandler LineName
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_LineNameDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_LineNameDelegate != null && sink.m_LineNameDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as Level, applied to LevelArray handlers.
        /// </summary>
        public event IReflectionEvents_LevelArrayEventHandler LevelArray
        {
            add
            {
                lock (this)
                {
                    IReflectionEvents_SinkHelper sink = AdviseNewSink();
                    sink.m_LevelArrayDelegate = value;
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReflectionEvents_SinkHelper sink = (IReflectionEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sink.m_LevelArrayDelegate != null && sink.m_LevelArrayDelegate.Equals(value))
                        {
                            UnadviseSinkAt(i, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RCWObj must implement IConnectionPointContainer, otherwise the cast throws
        /// InvalidCastException. Nothing connects to the server until the first handler is added.
        /// </summary>
        public IReflectionEvents_EventProvider(object RCWObj)
        {
            // trackResurrection false means the reference stops tracking the object once it is
            // finalized.
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)RCWObj, false);
        }

        /// <summary>
        /// Unadvises every sink that is still advised; the last one releases the connection point.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                // Always removes index 0 and passes the current count, so the final pass sees
                // count 1 and releases the connection point. The null check ends the loop once
                // UnadviseSinkAt has cleared the list, and a provider that never had a handler
                // does nothing.
                while (m_aEventSinkHelpers != null && m_aEventSinkHelpers.Count > 0)
                {
                    UnadviseSinkAt(0, m_aEventSinkHelpers.Count);
                }
            }
        }
    }
    /// <summary>
    /// Managed view of the creatable COM class identified by the Guid attribute; creating an
    /// instance activates the server through COM.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("LoggerServer.IReflectionEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("612264AE-7B1E-49D2-BFEB-288278A5F78E")]
    public class CRealTimeLoggerClass : IRealTimeLogger, CRealTimeLogger, IReflectionEvents_Event
    {
        /// <summary>
        /// Like every method here, it has no managed body; the runtime forwards the call to the COM
        /// object, and the DispId is the dispatch identifier for that call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void Start();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void Stop();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern int GetDevicesNumber();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern int GetChannelsNumber();

        /// <summary>
        /// ChannelNumber and LineNumber are passed by value as [In] only, and nothing is validated
        /// on the managed side, so range checks are left to the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern int GetLinesNumber([In] int ChannelNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern int GetWholeLinesNumber();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern float GetVuLevelMin();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern float GetVuLevelRange();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern float GetGreenVuLevel();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern float GetYellowVuLevel();

        /// <summary>
        /// The returned BSTR is marshalled into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetVuLevelPrecision();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetAppVersion();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCmpVersion();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetDrvVersion();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFrmVersion();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetHrdVersion();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetLoggerModel();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern int GetLoggerState([In] int DeviceNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern int GetLevel([In] int ChannelNumber, [In] int LineNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern double GetdBmLevel([In] int ChannelNumber, [In] int LineNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern int GetTrigerLevel([In] int ChannelNumber, [In] int LineNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetVoxMode([In] int ChannelNumber, [In] int LineNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern int GetEnableRecord([In] int ChannelNumber, [In] int LineNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetChannelInfo([In] int ChannelNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        public virtual extern double GetAllocatedSpace([In] int ChannelNumber);

        /// <summary>
        /// Returned as a signed byte, the same type the AllocatedSpace callback delivers its drive
        /// value in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern sbyte GetDriveLetter([In] int ChannelNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetLocalPath([In] int ChannelNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetLineName([In] int ChannelNumber, [In] int LineNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        public virtual extern int GetPurgeDrivesNumber();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetPurgeDriveName([In] int parPurgeDriveNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        public virtual extern int GetPurgeDriveUsedSpace([In] int parPurgeDriveNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern int GetPurgeDriveFreeSpace([In] int parPurgeDriveNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        public virtual extern int GetLineUsedSpace([In] int parChannelNumber, [In] int parLineNumber);

        /// <summary>
        /// Adding a handler advises a new sink on the server's connection point, and removing it
        /// unadvises that sink.
        /// </summary>
        public virtual extern event IReflectionEvents_LevelEventHandler Level;

        public virtual extern event IReflectionEvents_TrigerLevelEventHandler TrigerLevel;

        public virtual extern event IReflectionEvents_VoxModeEventHandler VoxMode;

        public virtual extern event IReflectionEvents_ChannelInfoEventHandler ChannelInfo;

        public virtual extern event IReflectionEvents_AllocatedSpaceEventHandler AllocatedSpace;

        public virtual extern event IReflectionEvents_LocalPathEventHandler LocalPath;

        public virtual extern event IReflectionEvents_LineNameEventHandler LineName;

        public virtual extern event IReflectionEvents_LevelArrayEventHandler LevelArray;
    }
}
