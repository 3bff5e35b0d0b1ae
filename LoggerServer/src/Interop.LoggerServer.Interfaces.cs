#pragma warning disable 1591

namespace LoggerServer
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// FDual with no InterfaceType attribute leaves this interface dual, so early-bound calls go
    /// through the vtable in declaration order. Inserting, removing or reordering members here
    /// shifts every later slot and sends calls to the wrong server method, even though the DispIds
    /// still look right. The DispIds govern only late-bound IDispatch calls. ComImport means there
    /// is no managed body: every call is forwarded to the COM object.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("6FD09B80-3CF7-4E17-8C4D-EA52D7CCCC49")]
    [ComImport()]
    public interface IRealTimeLogger
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime, repeated on every member, marks the body as
        /// supplied by the interop marshaller. Without PreserveSig, each native HRESULT is checked
        /// and a failure code surfaces as a COMException. The declared return type stands for the
        /// native out-retval parameter.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start();
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop();
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetDevicesNumber();
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetChannelsNumber();
        
        /// <summary>
        /// Unlike GetWholeLinesNumber below, this count is asked for one channel at a time.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetLinesNumber([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber);
        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetWholeLinesNumber();
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        float GetVuLevelMin();
        
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        float GetVuLevelRange();
        
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        float GetGreenVuLevel();
        
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        float GetYellowVuLevel();
        
        /// <summary>
        /// The marshaller copies the returned BSTR into a managed string and frees the native one,
        /// so callers receive an ordinary string; every BStr return below behaves the same way.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetVuLevelPrecision();
        
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetAppVersion();
        
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCmpVersion();
        
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDrvVersion();
        
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFrmVersion();
        
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetHrdVersion();
        
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetLoggerModel();
        
        /// <summary>
        /// DeviceNumber is passed through as a plain four-byte integer; nothing on the managed side
        /// checks it against GetDevicesNumber.
        /// </summary>
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetLoggerState([In()] [MarshalAs(UnmanagedType.I4)] int DeviceNumber);
        
        /// <summary>
        /// GetLevel and GetdBmLevel read the same channel and line as an int and as a double. Both
        /// take two int arguments, channel first, so swapping them still compiles and silently
        /// queries another line.
        /// </summary>
        [DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetLevel([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int LineNumber);
        
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetdBmLevel([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int LineNumber);
        
        /// <summary>
        /// GetTrigerLevel keeps the name as spelled; the event of the same spelling below reports
        /// the same value.
        /// </summary>
        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetTrigerLevel([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int LineNumber);
        
        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetVoxMode([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int LineNumber);
        
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetEnableRecord([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int LineNumber);
        
        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetChannelInfo([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber);
        
        /// <summary>
        /// AllocatedSpace is returned as a double, while the purge drive and line space getters
        /// below return int, so their values can overflow sooner.
        /// </summary>
        [DispId(25)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetAllocatedSpace([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber);
        
        /// <summary>
        /// Marshalled as one signed byte. To use it as a character, convert through byte, for
        /// example (char)(byte)value, so that a value above 127, which arrives negative, maps back
        /// to its original code.
        /// </summary>
        [DispId(26)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        sbyte GetDriveLetter([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber);
        
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetLocalPath([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber);
        
        [DispId(28)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetLineName([In()] [MarshalAs(UnmanagedType.I4)] int ChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int LineNumber);
        
        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetPurgeDrivesNumber();
        
        /// <summary>
        /// parPurgeDriveNumber selects one of the drives counted by GetPurgeDrivesNumber; the same
        /// index feeds the two space getters that follow.
        /// </summary>
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetPurgeDriveName([In()] [MarshalAs(UnmanagedType.I4)] int parPurgeDriveNumber);
        
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetPurgeDriveUsedSpace([In()] [MarshalAs(UnmanagedType.I4)] int parPurgeDriveNumber);
        
        [DispId(32)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetPurgeDriveFreeSpace([In()] [MarshalAs(UnmanagedType.I4)] int parPurgeDriveNumber);
        
        [DispId(33)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetLineUsedSpace([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber);
    }
    
    /// <summary>
    /// InterfaceIsIDispatch makes this a pure dispinterface. The server fires each event through
    /// IDispatch::Invoke with a DispId, so here the DispIds must match the server's source
    /// interface, and declaration order does not matter.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("77DBD1B6-ACAC-4868-A51B-0DA10FA163D0")]
    [ComImport()]
    public interface IReflectionEvents
    {
        
        /// <summary>
        /// PreserveSig keeps the void signature exactly as declared, with no HRESULT rewriting.
        /// Level carries both the raw level and its dBm form for one line, and the record-enable
        /// flag as an int.
        /// </summary>
        [PreserveSig()]
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Level([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLevel, [In()] [MarshalAs(UnmanagedType.R8)] double parDBmLevel, [In()] [MarshalAs(UnmanagedType.I4)] int parEnableRecord);
        
        [PreserveSig()]
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void TrigerLevel([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parTrigerLevel);
        
        [PreserveSig()]
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void VoxMode([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parVoxMode);
        
        [PreserveSig()]
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ChannelInfo([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parChannelInfo);
        
        /// <summary>
        /// DiskLatter is one signed byte, the same type GetDriveLetter returns, and it arrives
        /// together with the channel's allocated space.
        /// </summary>
        [PreserveSig()]
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AllocatedSpace([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.R8)] double AllocatedSpace, [In()] [MarshalAs(UnmanagedType.I1)] sbyte DiskLatter);
        
        [PreserveSig()]
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LocalPath([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parLocalPath);
        
        [PreserveSig()]
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LineName([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parLineName);
        
        /// <summary>
        /// UnmanagedType.Struct on an object parameter means a VARIANT, so parLevel arrives as
        /// whatever the VARIANT holds. Handlers must test its type and cast it; the declaration
        /// fixes neither its element type nor its length.
        /// </summary>
        [PreserveSig()]
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LevelArray([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.Struct)] object parLevel);
    }
    
    /// <summary>
    /// ComVisible(false) keeps these delegates out of any exported type library. Each delegate
    /// repeats the parameters and marshalling of the IReflectionEvents method of the same name, so
    /// the two signatures have to change together.
    /// </summary>
    [ComVisible(false)]
    public delegate void IReflectionEvents_LevelEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLevel, [In()] [MarshalAs(UnmanagedType.R8)] double parDBmLevel, [In()] [MarshalAs(UnmanagedType.I4)] int parEnableRecord);
    
    [ComVisible(false)]
    public delegate void IReflectionEvents_TrigerLevelEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parTrigerLevel);
    
    /// <summary>
    /// The declaration order of the delegates carries no meaning; only each signature has to match
    /// its event method.
    /// </summary>
    [ComVisible(false)]
    public delegate void IReflectionEvents_AllocatedSpaceEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.R8)] double AllocatedSpace, [In()] [MarshalAs(UnmanagedType.I1)] sbyte DiskLatter);

    [ComVisible(false)]
    public delegate void IReflectionEvents_VoxModeEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parVoxMode);

    [ComVisible(false)]
    public delegate void IReflectionEvents_ChannelInfoEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parChannelInfo);

    [ComVisible(false)]
    public delegate void IReflectionEvents_LocalPathEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parLocalPath);

    [ComVisible(false)]
    public delegate void IReflectionEvents_LineNameEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.I4)] int parLineNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string parLineName);

    /// <summary>
    /// As in the LevelArray event method, parLevel is an untyped VARIANT payload that the handler
    /// has to unpack itself.
    /// </summary>
    [ComVisible(false)]
    public delegate void IReflectionEvents_LevelArrayEventHandler([In()] [MarshalAs(UnmanagedType.I4)] int parChannelNumber, [In()] [MarshalAs(UnmanagedType.Struct)] object parLevel);

    /// <summary>
    /// Managed events of the source interface IReflectionEvents; the provider advises the server's
    /// connection point for them.
    /// </summary>
    [ComEventInterface(typeof(IReflectionEvents), typeof(IReflectionEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface IReflectionEvents_Event
    {
        /// <summary>
        /// Each event pairs with the IReflectionEvents method of the same name and uses that
        /// method's delegate. A handler added here runs when the server invokes the matching
        /// DispId.
        /// </summary>
        event IReflectionEvents_LevelEventHandler Level;
        event IReflectionEvents_TrigerLevelEventHandler TrigerLevel;
        event IReflectionEvents_VoxModeEventHandler VoxMode;
        event IReflectionEvents_ChannelInfoEventHandler ChannelInfo;
        /// <summary>
        /// AllocatedSpace reports the space figure and the drive letter byte in one call, so a
        /// handler does not need a separate GetDriveLetter query.
        /// </summary>
        event IReflectionEvents_AllocatedSpaceEventHandler AllocatedSpace;
        event IReflectionEvents_LocalPathEventHandler LocalPath;
        event IReflectionEvents_LineNameEventHandler LineName;
        /// <summary>
        /// LevelArray delivers the levels of a whole channel in one call as a VARIANT, where Level
        /// reports a single line with typed arguments.
        /// </summary>
        event IReflectionEvents_LevelArrayEventHandler LevelArray;
    }

    /// <summary>
    /// Coclass interface of CRealTimeLoggerClass: the logger's methods and its events.
    /// </summary>
    [ComImport()]
    [Guid("6FD09B80-3CF7-4E17-8C4D-EA52D7CCCC49")]
    [CoClass(typeof(CRealTimeLoggerClass))]
    public interface CRealTimeLogger : IRealTimeLogger, IReflectionEvents_Event
    {
    }
}
#pragma warning restore 1591
