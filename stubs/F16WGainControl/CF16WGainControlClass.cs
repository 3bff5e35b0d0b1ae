// Stand-in for F16WGainControl.CF16WGainControlClass, the control of the F16W audio boards, a device
// these machines lack. It holds one board in memory: it stores the gains and Wolfson registers it is
// given and reads the gains back in the [lines, 4] layout that GainSettings expects.
using System.Collections.Generic;

namespace F16WGainControl
{
	public class CF16WGainControlClass
	{
		private const int LINES = 16;

		// [line, 0] gain, [line, 1] ALC, [line, 2] boost, [line, 3] global line
		private readonly uint[,] prvGains = new uint[LINES, 4];
		private readonly Dictionary<int, int> prvWolfsonRegisters = new Dictionary<int, int>();
		private string prvSerialLog;

		public CF16WGainControlClass()
		{
			for (int locLine = 0; locLine < LINES; locLine++)
				prvGains[locLine, 3] = (uint)(locLine + 1);
		}

		public int GetDeviceCount()
		{
			return 1;
		}

		public object ReadDeviceGains(int parDevice)
		{
			return prvGains.Clone();
		}

		public void WriteChannelGain(int parDevice, int parChannel, int parGain, int parAlc, int parBoost)
		{
			prvGains[parChannel, 0] = (uint)parGain;
			prvGains[parChannel, 1] = (uint)parAlc;
			prvGains[parChannel, 2] = (uint)parBoost;
		}

		public void WriteWolfsonRegister(int parDevice, int parChannel, int parValue)
		{
			prvWolfsonRegisters[parChannel] = parValue;
		}

		public void SetSerialLog(ref string parPath)
		{
			prvSerialLog = parPath;
		}
	}
}
