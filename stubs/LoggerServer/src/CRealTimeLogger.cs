// Stand-in for the logger hardware server, the COM class LoggerServer.CRealTimeLogger, which these
// machines lack. LoggerServerHandler creates it by its ProgId. It takes the channels and their lines
// from the configuration INI (BelleVelWinService.ini in the current directory), reads the INI again
// when it changes, raising TrigerLevel, VoxMode and LineName for what changed, and raises Level for
// every line on a timer while started. No audio input exists here, so the levels come from a
// random walk inside the INI's VU meter scale. The versions it reports are its own assembly version.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using IniParser;
using IniParser.Model;
using LoggerServer;

namespace LoggerServerStub
{
    [ProgId("LoggerServer.CRealTimeLogger")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CRealTimeLogger : IRealTimeLogger, IReflectionEvents_Event
    {
        private class LineInfo
        {
            public string pubName;
            public string pubMode;
            public int pubTrigerLevel;
            public string pubLocalPath;
            public double pubdBmLevel;
        }

        private const int prvLevelPeriod = 200;

        private string prvIniPath;
        // The text last read: compared on every tick, as two writes may share a file time.
        private string prvIniText;
        // Replaced as a whole on every reading, so a reader holding the old list sees one INI state.
        private List<List<LineInfo>> prvChannels = new List<List<LineInfo>>();
        private KeyDataCollection prvLogger;
        private Timer prvTimer;
        private Random prvRandom = new Random();
        private object prvTickLock = new object();

        public event IReflectionEvents_LevelEventHandler Level;
        public event IReflectionEvents_TrigerLevelEventHandler TrigerLevel;
        public event IReflectionEvents_VoxModeEventHandler VoxMode;
        public event IReflectionEvents_ChannelInfoEventHandler ChannelInfo;
        public event IReflectionEvents_AllocatedSpaceEventHandler AllocatedSpace;
        public event IReflectionEvents_LocalPathEventHandler LocalPath;
        public event IReflectionEvents_LineNameEventHandler LineName;
        public event IReflectionEvents_LevelArrayEventHandler LevelArray;

        public CRealTimeLogger()
        {
            prvIniPath = Path.Combine(Directory.GetCurrentDirectory(), "BelleVelWinService.ini");
            prvReadIni(File.ReadAllText(prvIniPath));
        }

        /// <summary>
        /// Reads the lines: every LineNN section, grouped by its 1-based Channel key, in section
        /// name order. A line's local path is its folder, StoragePathK folder/section name.
        /// </summary>
        private void prvReadIni(string parText)
        {
            IniData locData = new FileIniDataParser().Parser.Parse(parText);
            string locIniFolder = Path.GetDirectoryName(prvIniPath);
            List<string> locSections = new List<string>();
            foreach (SectionData locSection in locData.Sections)
                if (locSection.SectionName.StartsWith("Line") && locSection.SectionName != "Line")
                    locSections.Add(locSection.SectionName);
            locSections.Sort(StringComparer.Ordinal);

            KeyDataCollection locLogger = locData["logger"];
            List<List<LineInfo>> locChannels = new List<List<LineInfo>>();
            foreach (string locSection in locSections)
            {
                KeyDataCollection locKeys = locData[locSection];
                int locChannel = int.Parse(locKeys["Channel"]) - 1;
                while (locChannels.Count <= locChannel)
                    locChannels.Add(new List<LineInfo>());
                LineInfo locLine = new LineInfo();
                locLine.pubName = locKeys["ChannelName"];
                locLine.pubMode = locKeys["Mode"];
                locLine.pubTrigerLevel = int.Parse(locKeys["TriggerLevel"]);
                locLine.pubLocalPath = Path.GetFullPath(Path.Combine(locIniFolder, locData["system"][locKeys["StoragePath"]], locSection));
                locLine.pubdBmLevel = float.Parse(locLogger["VuLevelMin"], CultureInfo.InvariantCulture);
                locChannels[locChannel].Add(locLine);
            }

            List<List<LineInfo>> locOld = prvChannels;
            prvLogger = locLogger;
            prvChannels = locChannels;
            prvIniText = parText;

            // Lines present before and after keep their level; changed settings are announced.
            for (int locCh = 0; locCh < locChannels.Count && locCh < locOld.Count; locCh++)
                for (int locLn = 0; locLn < locChannels[locCh].Count && locLn < locOld[locCh].Count; locLn++)
                {
                    LineInfo locNew = locChannels[locCh][locLn];
                    LineInfo locPrev = locOld[locCh][locLn];
                    locNew.pubdBmLevel = locPrev.pubdBmLevel;
                    if (locNew.pubTrigerLevel != locPrev.pubTrigerLevel && TrigerLevel != null)
                        TrigerLevel(locCh, locLn, locNew.pubTrigerLevel);
                    if (locNew.pubMode != locPrev.pubMode && VoxMode != null)
                        VoxMode(locCh, locLn, locNew.pubMode);
                    if (locNew.pubName != locPrev.pubName && LineName != null)
                        LineName(locCh, locLn, locNew.pubName);
                }
        }

        private void prvTick(object parState)
        {
            // A tick that finds the previous one still running is skipped.
            if (!Monitor.TryEnter(prvTickLock))
                return;
            try
            {
                try
                {
                    string locText = File.ReadAllText(prvIniPath);
                    if (locText != prvIniText)
                        prvReadIni(locText);
                }
                catch (Exception)
                {
                    // Half written or unreadable: the old lines stay and the next tick reads again.
                }
                float locMin = GetVuLevelMin();
                float locMax = locMin + GetVuLevelRange();
                List<List<LineInfo>> locChannels = prvChannels;
                for (int locCh = 0; locCh < locChannels.Count; locCh++)
                    for (int locLn = 0; locLn < locChannels[locCh].Count; locLn++)
                    {
                        LineInfo locLine = locChannels[locCh][locLn];
                        double locLevel = locLine.pubdBmLevel + (prvRandom.NextDouble() - 0.5) * 8.0;
                        locLine.pubdBmLevel = Math.Max(locMin, Math.Min(locMax, locLevel));
                        if (Level != null)
                            Level(locCh, locLn, GetLevel(locCh, locLn), locLine.pubdBmLevel, GetEnableRecord(locCh, locLn));
                    }
            }
            finally
            {
                Monitor.Exit(prvTickLock);
            }
        }

        public void Start()
        {
            if (prvTimer == null)
                prvTimer = new Timer(prvTick, null, 0, prvLevelPeriod);
        }

        public void Stop()
        {
            if (prvTimer != null)
            {
                prvTimer.Dispose();
                prvTimer = null;
            }
        }

        public int GetChannelsNumber()
        {
            return prvChannels.Count;
        }

        public int GetLinesNumber(int ChannelNumber)
        {
            return prvChannels[ChannelNumber].Count;
        }

        public int GetWholeLinesNumber()
        {
            int locCount = 0;
            foreach (List<LineInfo> locChannel in prvChannels)
                locCount += locChannel.Count;
            return locCount;
        }

        public float GetVuLevelMin()
        {
            return float.Parse(prvLogger["VuLevelMin"], CultureInfo.InvariantCulture);
        }

        public float GetVuLevelRange()
        {
            return float.Parse(prvLogger["VuLevelRange"], CultureInfo.InvariantCulture);
        }

        public float GetGreenVuLevel()
        {
            return float.Parse(prvLogger["GreenVuLevel"], CultureInfo.InvariantCulture);
        }

        public float GetYellowVuLevel()
        {
            return float.Parse(prvLogger["YellowVuLevel"], CultureInfo.InvariantCulture);
        }

        public string GetVuLevelPrecision()
        {
            return prvLogger["VuLevelPrecision"];
        }

        public string GetLoggerModel()
        {
            return prvLogger["Model"];
        }

        public string GetAppVersion()
        {
            return typeof(CRealTimeLogger).Assembly.GetName().Version.ToString();
        }

        public string GetCmpVersion()
        {
            return GetAppVersion();
        }

        public string GetDrvVersion()
        {
            return GetAppVersion();
        }

        public string GetFrmVersion()
        {
            return GetAppVersion();
        }

        public string GetHrdVersion()
        {
            return GetAppVersion();
        }

        public int GetLevel(int ChannelNumber, int LineNumber)
        {
            return (int)Math.Round(prvChannels[ChannelNumber][LineNumber].pubdBmLevel);
        }

        public double GetdBmLevel(int ChannelNumber, int LineNumber)
        {
            return prvChannels[ChannelNumber][LineNumber].pubdBmLevel;
        }

        public int GetTrigerLevel(int ChannelNumber, int LineNumber)
        {
            return prvChannels[ChannelNumber][LineNumber].pubTrigerLevel;
        }

        public string GetVoxMode(int ChannelNumber, int LineNumber)
        {
            return prvChannels[ChannelNumber][LineNumber].pubMode;
        }

        /// <summary>
        /// A continuous line records always, a vox line while its level reaches the trigger level;
        /// the other modes wait for signals this machine does not have.
        /// </summary>
        public int GetEnableRecord(int ChannelNumber, int LineNumber)
        {
            LineInfo locLine = prvChannels[ChannelNumber][LineNumber];
            string locMode = locLine.pubMode.ToLower();
            if (locMode == "continuous")
                return 1;
            if (locMode == "vox" && locLine.pubdBmLevel >= locLine.pubTrigerLevel)
                return 1;
            return 0;
        }

        /// <summary>
        /// The caller, the logger plug-in, asks by the line's number counted across all channels.
        /// </summary>
        public string GetLocalPath(int ChannelNumber)
        {
            int locNumber = ChannelNumber;
            foreach (List<LineInfo> locChannel in prvChannels)
            {
                if (locNumber < locChannel.Count)
                    return locChannel[locNumber].pubLocalPath;
                locNumber -= locChannel.Count;
            }
            throw new ArgumentOutOfRangeException("ChannelNumber");
        }

        public string GetLineName(int ChannelNumber, int LineNumber)
        {
            return prvChannels[ChannelNumber][LineNumber].pubName;
        }

        // Nothing in the programs calls the members below.
        public int GetDevicesNumber() { throw new NotImplementedException(); }
        public int GetLoggerState(int DeviceNumber) { throw new NotImplementedException(); }
        public string GetChannelInfo(int ChannelNumber) { throw new NotImplementedException(); }
        public double GetAllocatedSpace(int ChannelNumber) { throw new NotImplementedException(); }
        public sbyte GetDriveLetter(int ChannelNumber) { throw new NotImplementedException(); }
        public int GetPurgeDrivesNumber() { throw new NotImplementedException(); }
        public string GetPurgeDriveName(int parPurgeDriveNumber) { throw new NotImplementedException(); }
        public int GetPurgeDriveUsedSpace(int parPurgeDriveNumber) { throw new NotImplementedException(); }
        public int GetPurgeDriveFreeSpace(int parPurgeDriveNumber) { throw new NotImplementedException(); }
        public int GetLineUsedSpace(int parChannelNumber, int parLineNumber) { throw new NotImplementedException(); }
    }
}
