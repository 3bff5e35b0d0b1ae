// Stands in for the purge server, the COM class PurgeServer.CPurgeInstance, which these machines lack.
// RemotePurgeServer creates it by its ProgId. Its figures come from this machine: lines, their
// MaxMegaBytes and storage path settings, the storage paths and MinDiskFreeSpace from the configuration
// INI in the current directory (read on every query, so changes written there show at once), drive
// size and free space from the drive holding a storage path, used space from the sizes of the files
// under a storage path or a line's folder; all in Mb. Drives and lines are numbered from 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using IniParser;
using IniParser.Model;
using PurgeServer;

namespace PurgeServerStandIn
{
	[ProgId("PurgeServer.CPurgeInstance")]
	public class CPurgeInstance : IPurgeInstance, IPurgeEvents_Event
	{
		private const long prvMegaByte = 1024 * 1024;
		private const int prvTimerPeriod = 5000;

		private System.Threading.Timer prvTimer;

		public event IPurgeEvents_PurgeLineEventHandler PurgeLine;
		public event IPurgeEvents_PurgeDriveEventHandler PurgeDrive;
		public event IPurgeEvents_PurgeEventHandler Purge;
		public event IPurgeEvents_PurgeDrivesNumberEventHandler PurgeDrivesNumber;
		public event IPurgeEvents_PurgeLinesNumberEventHandler PurgeLinesNumber;

		public void Start()
		{
			Stop();
			prvTimer = new System.Threading.Timer(prvTick, null, 0, prvTimerPeriod);
		}

		public void Stop()
		{
			if (prvTimer != null)
			{
				prvTimer.Dispose();
				prvTimer = null;
			}
		}

		public int GetPurgeLinesNumber()
		{
			return prvLineSections(prvReadIni()).Count;
		}

		public int GetPurgeDrivesNumber()
		{
			return prvStoragePathSettingNames(prvReadIni()).Count;
		}

		/// <summary>The root of the drive that holds the storage path.</summary>
		public string GetPurgeDriveName(int parPurgeDriveNumber)
		{
			return prvDriveOf(GetStoragePath(parPurgeDriveNumber)).Name;
		}

		public int GetPurgeDriveUsedSpace(int parPurgeDriveNumber)
		{
			return prvFolderMegaBytes(GetStoragePath(parPurgeDriveNumber));
		}

		public int GetPurgeDriveFreeSpace(int parPurgeDriveNumber)
		{
			return (int)(prvDriveOf(GetStoragePath(parPurgeDriveNumber)).AvailableFreeSpace / prvMegaByte);
		}

		public int GetPurgeDriveSize(int parPurgeDriveNumber)
		{
			return (int)(prvDriveOf(GetStoragePath(parPurgeDriveNumber)).TotalSize / prvMegaByte);
		}

		/// <summary>The files under the line's own folder, the section name under its storage path.</summary>
		public int GetLineUsedSpace(int parChannelNumber, int parLineNumber)
		{
			IniData locIni = prvReadIni();
			string locSection = prvLineSections(locIni)[parLineNumber];
			string locStoragePath = prvStoragePathFolder(locIni, locIni[locSection]["StoragePath"]);
			return prvFolderMegaBytes(Path.Combine(locStoragePath, locSection));
		}

		public string GetStoragePath(int parChannelNumber)
		{
			IniData locIni = prvReadIni();
			return prvStoragePathFolder(locIni, prvStoragePathSettingNames(locIni)[parChannelNumber]);
		}

		/// <summary>The MaxMegaBytes of the lines that record to this storage path.</summary>
		public int GetAllocSpace(int parChannelNumber)
		{
			IniData locIni = prvReadIni();
			string locSettingName = prvStoragePathSettingNames(locIni)[parChannelNumber];
			int locAllocSpace = 0;
			foreach (string locSection in prvLineSections(locIni))
			{
				if (locIni[locSection]["StoragePath"] == locSettingName)
					locAllocSpace += int.Parse(locIni[locSection]["MaxMegaBytes"]);
			}
			return locAllocSpace;
		}

		public int GetMinDriveFreeSpace(int parChannelNumber)
		{
			return int.Parse(prvReadIni()["system"]["MinDiskFreeSpace"]);
		}

		public string GetStoragePathSettingName(int parChannelNumber)
		{
			return prvStoragePathSettingNames(prvReadIni())[parChannelNumber];
		}

		public string GetLineStoragePathSettingName(int parChannelNumber, int parLineNumber)
		{
			IniData locIni = prvReadIni();
			return locIni[prvLineSections(locIni)[parLineNumber]]["StoragePath"];
		}

		public int GetLineAllocSpace(int parChannelNumber, int parLineNumber)
		{
			IniData locIni = prvReadIni();
			return int.Parse(locIni[prvLineSections(locIni)[parLineNumber]]["MaxMegaBytes"]);
		}

		/// <summary>Raises PurgeDrive for every storage path and PurgeLine for every line with the current figures.</summary>
		private void prvTick(object parState)
		{
			// A tick that cannot read its figures (the INI just being rewritten) raises nothing; the next one will.
			try
			{
				prvRaiseFigures();
			}
			catch (Exception)
			{ }
		}

		private void prvRaiseFigures()
		{
			IniData locIni = prvReadIni();
			int locDrivesNumber = prvStoragePathSettingNames(locIni).Count;
			for (int locDrive = 0; locDrive < locDrivesNumber; locDrive++)
			{
				IPurgeEvents_PurgeDriveEventHandler locPurgeDrive = PurgeDrive;
				if (locPurgeDrive != null)
					locPurgeDrive(GetPurgeDriveName(locDrive), locDrive, GetPurgeDriveUsedSpace(locDrive), GetPurgeDriveFreeSpace(locDrive));
			}
			List<string> locLines = prvLineSections(locIni);
			for (int locLine = 0; locLine < locLines.Count; locLine++)
			{
				IPurgeEvents_PurgeLineEventHandler locPurgeLine = PurgeLine;
				int locChannel = int.Parse(locIni[locLines[locLine]]["Channel"]);
				if (locPurgeLine != null)
					locPurgeLine(locChannel, locLine, GetLineUsedSpace(locChannel, locLine));
			}
		}

		private static IniData prvReadIni()
		{
			return new FileIniDataParser().ReadFile(prvIniPath());
		}

		private static string prvIniPath()
		{
			return Path.Combine(Directory.GetCurrentDirectory(), "BelleVelWinService.ini");
		}

		/// <summary>The sections Line01..LineNN, in the order of the file.</summary>
		private static List<string> prvLineSections(IniData parIni)
		{
			List<string> locSections = new List<string>();
			foreach (SectionData locSection in parIni.Sections)
			{
				string locName = locSection.SectionName;
				if (locName.StartsWith("Line") && locName.Length > 4 && int.TryParse(locName.Substring(4), out int locNumber))
					locSections.Add(locName);
			}
			return locSections;
		}

		/// <summary>StoragePath1, StoragePath2, ... as far as [system] has them.</summary>
		private static List<string> prvStoragePathSettingNames(IniData parIni)
		{
			List<string> locNames = new List<string>();
			while (parIni["system"].ContainsKey("StoragePath" + (locNames.Count + 1)))
				locNames.Add("StoragePath" + (locNames.Count + 1));
			return locNames;
		}

		/// <summary>The folder a storage path setting names, relative to the INI's folder.</summary>
		private static string prvStoragePathFolder(IniData parIni, string parSettingName)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(prvIniPath()), parIni["system"][parSettingName]));
		}

		/// <summary>The mounted drive whose root is the longest prefix of the path.</summary>
		private static DriveInfo prvDriveOf(string parPath)
		{
			DriveInfo locBest = null;
			int locBestLength = -1;
			foreach (DriveInfo locDrive in DriveInfo.GetDrives())
			{
				string locRoot = locDrive.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				if ((parPath + Path.DirectorySeparatorChar).StartsWith(locRoot) && locRoot.Length > locBestLength)
				{
					locBest = locDrive;
					locBestLength = locRoot.Length;
				}
			}
			return locBest;
		}

		private static int prvFolderMegaBytes(string parFolder)
		{
			long locBytes = 0;
			if (Directory.Exists(parFolder))
			{
				foreach (string locFile in Directory.GetFiles(parFolder, "*", SearchOption.AllDirectories))
					locBytes += new FileInfo(locFile).Length;
			}
			return (int)(locBytes / prvMegaByte);
		}
	}
}
