/*
 * Shared contract between a purge plugin and the code that uses it: event-argument classes
 * carrying line, drive and count data, delegates matching each event shape, and three interfaces.
 * IPurgePluginControl hands out an IPurgeEvent receiver and accepts an IPurgeControl, so each side
 * holds the other's interface. IPurgeControl offers monitoring start and stop plus per-drive and
 * per-line queries by number, while IPurgeEvent takes the notifications.
 */
using System;

namespace PurgePluginTypes
{
    /// <summary>
    /// Each delegate takes the same argument type as the IPurgeEvent method of matching name, so
    /// those methods can be bound to these delegates.
    /// </summary>
    public delegate void dlgPurgeLineEvent( PurgeLineEventArgs locEvent );
    public delegate void dlgPurgeDriveEvent( PurgeDriveEventArgs locEvent );
    public delegate void dlgPurgeEvent( PurgeEventArgs locEvent );
    public delegate void dlgPurgeDrivesNumberEvent( PurgeDrivesNumberEventArgs locEvent );
    public delegate void dlgPurgeLinesNumberEvent( PurgeLinesNumberEventArgs locEvent );

    /// <summary>
    /// Serializable lets these argument objects be serialized when passed; their public fields
    /// default to zero or false, and pubDrive starts null.
    /// </summary>
    [Serializable]
    public class PurgeLineEventArgs
    {
        public int pubChannelNumber = 0;
        public int pubLineNumber = 0;
        public int pubUsedDiskSpace = 0;
    }

    [Serializable]
    public class PurgeDriveEventArgs
    {
        public string pubDrive;
        public int pubChannelNumber = 0;
        public int pubUsedDiskSpace = 0;
        public int pubFreeDiskSpace = 0;
    }

    [Serializable]
    public class PurgeEventArgs
    {
        public bool pubPurge = false;
    }

    [Serializable]
    public class PurgeDrivesNumberEventArgs
    {
        public int pubPurgeDrivesNumber = 0;
    }

    [Serializable]
    public class PurgeLinesNumberEventArgs
    {
        public int pubPurgeLinesNumber = 0;
    }

    public interface IPurgeControl
    {
        void pubStartMonitoring();
        void pubStopMonitoring();
        int pubGetPurgeLinesNumber();
        int pubGetPurgeDrivesNumber();
        /// <summary>
        /// Drive-indexed members share a DriveNumber argument, and pubGetPurgeDrivesNumber reports
        /// the drive count.
        /// </summary>
        string pubGetGetPurgeDriveName( int DriveNumber );
        int pubGetPurgeDriveUsedSpace( int DriveNumber );
        int pubGetPurgeDriveFreeSpace( int DriveNumber );
        int pubGetPurgeDriveSize(int DriveNumber);
        int pubGetLineUsedSpace(int ChannelNumber, int LineNumber);
        string pubGetStoragePath(int DriveNumber);
        string pubGetStoragePathSettingName(int DriveNumber);
        int pubGetAllocSpace(int DriveNumber);
        int pubGetMinDriveFreeSpace(int DriveNumber);

        string pubGetLineStoragePathSettingName(int ChannelNumber, int LineNumber);
        int pubGetLineAllocSpace(int ChannelNumber, int LineNumber);
    }

    public interface IPurgeEvent
    {
        void pubPurgeEvent( PurgeEventArgs locEvent);
        void pubPurgeLineEvent( PurgeLineEventArgs locEvent );
        void pubPurgeDriveEvent( PurgeDriveEventArgs locEvent);
        void pubPurgeDrivesNumberEvent( PurgeDrivesNumberEventArgs locEvent );
        void pubPurgeLinesNumberEvent( PurgeLinesNumberEventArgs locEvent);
    }

    public interface IPurgePluginControl
    {
        /// <summary>
        /// Interfaces pass in opposite directions: the plugin returns its event receiver and is
        /// given the control object to query.
        /// </summary>
        IPurgeEvent pubGetIPurgeEventInterface();
        void pubSetPurgeControlInterface(IPurgeControl parPurgeControl);
        void pubValidate();
    }
}
