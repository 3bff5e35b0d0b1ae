/*
 * Reads configuration and device status from three host interfaces into plain snapshot objects.
 * The interfaces are set one at a time, each under a lock, and extraction returns null until all
 * three are present. ExtractConfig gathers the channel and line counts, per-line settings and
 * meter range settings into a ConfigSnapshot. IsSignificantlyChangedSince compares two snapshots
 * by their shape and range settings only. ExtractStatus gathers version strings into a StatusInfo.
 * Any exception raised while extracting is written to the trace and turned into a null result.
 */
using System;
using System.Diagnostics;

namespace LoggerPlugin
{
    public class LoggerConfigKeeper
    {
        public class ConfigSnapshot
        {
            /// <summary>
            /// A struct, so every array element already exists with default values before
            /// ExtractConfig fills its fields.
            /// </summary>
            public struct LineData
            {
                public Boolean isVisible;
                public String name;
                public String recordingMode;
                public int triggerLevel;
                public Boolean isTriggerLevelEnabled;
                public String localPath;
                public String[] allRecordingModes;
                public float level;
                public Boolean isRecording;
            }
            public LineData[][] lines;

            public float minLevel;
            public float levelRange;
            public float greenLevel;
            public float yellowLevel;
            public String levelPrecision;

            /// <summary>
            /// Returns true when old is null, when the channel count or any channel's line count
            /// differs, or when one of the five meter settings differs. Per-line values such as
            /// names, modes, levels and paths are not compared: two snapshots that differ only in a
            /// line name give false.
            /// </summary>
            public bool IsSignificantlyChangedSince(ref ConfigSnapshot old)
            {
                if (old == null)
                    return (true);
                if (lines.Length != old.lines.Length)
                    return (true);
                for (int ch = 0; ch < lines.Length; ch++)
                    if (lines[ch].Length != old.lines[ch].Length)
                        return (true);
                if (minLevel != old.minLevel || levelRange != old.levelRange || greenLevel != old.greenLevel || yellowLevel != old.yellowLevel || levelPrecision != old.levelPrecision)
                    return (true);

                return (false);
            }
        }

        private LoggerPluginTypes.ICommon commonconf;
        private ConfigPluginTypes.ILoggerConfig loggerconf;
        private LoggerPluginTypes.IReflectionControl reflection;

        /// <summary>
        /// Guards the three interface references and the reads made through them.
        /// </summary>
        private Object lck = new Object();
    
        public LoggerConfigKeeper()
        {
            commonconf = null;
            loggerconf = null;
            reflection = null;
        }

        public void SetCommonConfig(LoggerPluginTypes.ICommon conf)
        {
            lock (lck)
            {
                commonconf = conf;
            }
        }

        public void SetLoggerConfig(ConfigPluginTypes.ILoggerConfig conf)
        {
            lock (lck)
            {
                loggerconf = conf;
            }
        }

        public void SetLineReflection(LoggerPluginTypes.IReflectionControl refl)
        {
            lock (lck)
            {
                reflection = refl;
            }
        }

        private bool IsReady() { return (commonconf != null && loggerconf != null && reflection!=null); }

        /// <summary>
        /// Returns false when no logger config is set; otherwise returns what SetParameterValue
        /// reports.
        /// </summary>
        public bool UpdateConfigParameter(String section, String param, string value)
        {
            if (loggerconf != null)
                return (loggerconf.SetParameterValue(section, param, value));
            return (false);
        }

        public ConfigSnapshot ExtractConfig()
        {
            if (!IsReady())
                return (null);

            ConfigSnapshot res = new ConfigSnapshot();
            try
            {
                lock (lck)
                {
                    int total_lines = commonconf.pubGetWholeLinesNumber();
                    int channels_count = commonconf.pubGetChannelsNumber();
                    // A total line count or channel count of zero or less gives a null snapshot,
                    // just as a missing interface does.
                    if (total_lines <= 0 || channels_count <= 0)
                    {
                        res = null;
                        return (null);
                    }
                    // The possible values of the Line/Mode parameter become short codes in one
                    // array that every line shares. If the parameter is missing, allRecordingModes
                    // stays null for all lines.
                    ConfigPluginTypes.Parameter_Info mode_param = loggerconf.GetParameter_InfoByName("Line", "Mode");
                    String[] modes = null;
                    if (mode_param != null){
                        modes = new String[mode_param.pubParameterPossibleValue.Count];
                        for (int i = 0; i < mode_param.pubParameterPossibleValue.Count; i++)
                            modes[i] = Utils.CollapseLineRecordingMode(mode_param.pubParameterPossibleValue[i].ToString());
                    }
                    else
                        Trace.WriteLine("Error: pubSetLoggerConfigInterface:parameter_info==null");

                    res.lines = new ConfigSnapshot.LineData[channels_count][];
                    int global_num = 0;
                    for (int ch = 0; ch < res.lines.Length; ch++)
                    {
                        res.lines[ch]= new ConfigSnapshot.LineData[commonconf.pubGetLinesNumber(ch)];
                        for (int line = 0; line < res.lines[ch].Length; line++)
                        {
                            res.lines[ch][line].name = this.reflection.pubGetLineName(ch,line);
                            res.lines[ch][line].recordingMode = this.reflection.pubGetVoxMode(ch, line);
                            res.lines[ch][line].triggerLevel = this.reflection.pubGetTrigerLevel(ch, line);
                            // A trigger level of -1000 or below counts as disabled: -1000 gives
                            // false and -999 gives true.
                            res.lines[ch][line].isTriggerLevelEnabled = res.lines[ch][line].triggerLevel > -1000;
                            res.lines[ch][line].localPath = this.reflection.pubGetLocalPath(global_num);
                            // A line is visible unless its recording mode collapses to "N/A".
                            res.lines[ch][line].isVisible = (Utils.CollapseLineRecordingMode(res.lines[ch][line].recordingMode) != "N/A");
                            // Any nonzero value from pubGetEnableRecord means the line is
                            // recording.
                            res.lines[ch][line].isRecording = (0 != (this.reflection.pubGetEnableRecord(ch, line)));
                            res.lines[ch][line].level =(float) this.reflection.pubGetdBmLevel(ch, line);
                            res.lines[ch][line].allRecordingModes = modes;
                            global_num++;
                        }
                    }
                    res.minLevel = commonconf.pubGetVuLevelMin();
                    res.levelRange = commonconf.pubGetVuLevelRange();
                    res.greenLevel = commonconf.pubGetGreenVuLevel();
                    res.yellowLevel = commonconf.pubGetYellowVuLevel();
                    res.levelPrecision = commonconf.pubGetVuLevelPrecision();
                }
                return (res);
            }
            catch (Exception x)
            {
                Trace.WriteLine(x.ToString());
                return (null);
            }
        }

        public class StatusInfo
        {
            public String loggerModel;
            public String serviceVer;
            public String adapterVer;
            public String driverVer;
            public String firmwareVer;
            public String hardwareVer;
        }

        public StatusInfo ExtractStatus()
        {
            try
            {
                lock (lck)
                {
                    if (!IsReady())
                        return null;
                    StatusInfo result = new StatusInfo();
                    result.loggerModel = commonconf.pubGetLoggerModel();
                    result.serviceVer = commonconf.pubGetAppVersion();
                    result.adapterVer = commonconf.pubGetCmpVersion();
                    result.driverVer = commonconf.pubGetDrvVersion();
                    result.firmwareVer = commonconf.pubGetFrmVersion();
                    result.hardwareVer = commonconf.pubGetHrdVersion();
                    return (result);
                }
            }
            catch (Exception x)
            {
                Trace.WriteLine("Exception: "+x.ToString());
                return (null);
            }
        }
    
    }
}
