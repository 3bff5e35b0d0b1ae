using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using CSharpUtils;

namespace ConfApp
{
	/// <summary>
	/// Settings of the main window, kept in ConfAppSettings.xml in the current directory: the
	/// current host, the hosts with their plug-ins, and whether the window is visible.
	/// </summary>
	public class ConfAppSettings : ObjectToFromFileSerializer
	{
		/// <summary>
		/// Returns null when no settings file can be read; the caller then creates and saves the
		/// defaults.
		/// </summary>
		public static object pubReadSettings()
		{
			return prtReadSettings("ConfAppSettings.xml", typeof(ConfAppSettings));
		}

		public void pubWriteSettings()
		{
			prtWriteSettings("ConfAppSettings.xml", typeof(ConfAppSettings));
		}

		//
		// Public Data
		//

		public bool pubVisible;
		public string pubHostName;
		[XmlArrayItem(typeof(HostInfo))]
		public ArrayList pubHostsInfo;

		public ConfAppSettings()
		{
			pubVisible = true;
			pubHostName = "localhost";
			pubHostsInfo = new ArrayList();
		}

		/// <summary>
		/// Index of the current host, pubHostName; the host is added when missing.
		/// </summary>
		public int pubFindHost()
		{
			return pubFindHost(pubHostName);
		}

		/// <summary>
		/// Index of the named host; the host is added when missing.
		/// </summary>
		public int pubFindHost(string parName)
		{
			for(int i = 0; i < pubHostsInfo.Count; i++)
			{
				if(((HostInfo)pubHostsInfo[i]).pubName == parName)
					return i;
			}
			return pubHostsInfo.Add(new HostInfo(parName));
		}
	}

	/// <summary>
	/// A host: its name and address, the plug-in chosen on it, and its plug-ins.
	/// </summary>
	public class HostInfo
	{
		public string pubName;
		public string pubAddress;
		public string pubPluginName;
		[XmlArrayItem(typeof(PluginInfo))]
		public ArrayList pubPluginsInfo;

		// The address the object was created or copied with, for pubIsChanged.
		private string prvAddress;

		public HostInfo()
		{
			pubPluginsInfo = new ArrayList();
		}

		public HostInfo(string parName) : this()
		{
			pubName = parName;
			pubAddress = parName;
			prvAddress = pubAddress;
		}

		/// <summary>
		/// A copy to be edited (ConnectionConfig); its pubIsChanged tells whether the address was
		/// edited since.
		/// </summary>
		public HostInfo(HostInfo parHost) : this()
		{
			pubName = parHost.pubName;
			pubAddress = parHost.pubAddress;
			prvAddress = pubAddress;
		}

		/// <summary>
		/// Index of the chosen plug-in, pubPluginName, or -1 when none is chosen or found.
		/// </summary>
		public int pubFindPlugin()
		{
			return prvIndexOfPlugin(pubPluginName);
		}

		/// <summary>
		/// Index of the named plug-in; the plug-in is added when missing.
		/// </summary>
		public int pubFindPlugin(string parName)
		{
			int locIndex = prvIndexOfPlugin(parName);
			return locIndex >= 0 ? locIndex : pubPluginsInfo.Add(new PluginInfo(parName));
		}

		private int prvIndexOfPlugin(string parName)
		{
			for(int i = 0; i < pubPluginsInfo.Count; i++)
			{
				if(((PluginInfo)pubPluginsInfo[i]).pubName == parName)
					return i;
			}
			return -1;
		}

		public bool pubIsChanged()
		{
			return pubAddress != prvAddress;
		}
	}

	/// <summary>
	/// A plug-in on a host: its port (null for the connection's default port), whether it is
	/// loaded, and the window layout kept for it.
	/// </summary>
	public class PluginInfo
	{
		public string pubName;
		public string pubPort;
		public bool pubEnable;
		public FormWindowState pubWindowState;
		public Size pubSize;
		public Point pubLocation;

		// Whether plugin.cfg names the plug-in; not kept in the file.
		internal bool prvPresent;
		// The port and enable the object was created or copied with, for pubIsChanged.
		private string prvPort;
		private bool prvEnable;

		public PluginInfo()
		{
			pubEnable = true;
			pubWindowState = FormWindowState.Normal;
			// The main window's designed client size and location.
			pubSize = new Size(753, 388);
			pubLocation = new Point(111, 111);
		}

		public PluginInfo(string parName) : this()
		{
			pubName = parName;
			prvPort = pubPort;
			prvEnable = pubEnable;
		}

		/// <summary>
		/// A copy to be edited (ConnectionConfig); its pubIsChanged tells whether the port or the
		/// enable was edited since.
		/// </summary>
		public PluginInfo(PluginInfo parPlugin) : this()
		{
			pubName = parPlugin.pubName;
			pubPort = parPlugin.pubPort;
			pubEnable = parPlugin.pubEnable;
			prvPresent = parPlugin.prvPresent;
			prvPort = pubPort;
			prvEnable = pubEnable;
		}

		public void pubSetPresent(bool parPresent)
		{
			prvPresent = parPresent;
		}

		public bool pubIsChanged()
		{
			return pubPort != prvPort || pubEnable != prvEnable;
		}
	}
}
