/*
 * Controls purge monitoring, starting and stopping it, and queries purge drives by number for
 * name, used and free space, and per-line used space.
 */
namespace LoggerPluginTypes
{
    /// <summary>
    /// IPurgeControl interface
    /// </summary>
    public interface IPurgeControl
    {
        void pubStartMonitoring();

        void pubStopMonitoring();
   
        int pubGetPurgeDrivesNumber();

        string pubGetGetPurgeDriveName(int DriveNumber);
        
        int GetPurgeDriveUsedSpace(int DriveNumber);
        int GetPurgeDriveFreeSpace(int DriveNumber);

        int GetLineUsedSpace(int ChannelNumber, int LineNumber);
   
    }
}
