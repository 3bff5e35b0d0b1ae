using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using Common;

namespace ConfApp
{
	/// <summary>
	/// This is the class which handels all plugin loading work.
	/// </summary>
	class PluginLoader
	{

		/// <summary>
		/// Constructor.
		/// </summary>
		public PluginLoader()
		{
		}
		/// <summary>
		/// Load everything using information in settings file.
		/// </summary>
		/// <param name="settings">Settings.</param>
		/// <returns>Plugin collection.</returns>
		public PluginCollection Load(ConfAppSettings settings)
		{
			PluginCollection pc = new PluginCollection();
			// suppose each plugin only need one connection and the name of plugin is the same as
			// that of the connection.
			List<PluginInfo> plugins = settings.GetPresentPlugins();
			// Disabled plugins get neither a connection nor a plugin wrapper.
			for (int i = 0; i < plugins.Count; i ++)
			{
				PluginInfo pli = plugins[i];
				if (pli.Enabled)
				{
					try
					{
						Trace.WriteLine("Attempting to create connection for: " + pli.Name);
						// The connection is created before the plugin because the plugin wrapper
						// attaches to it in its constructor.
						ConnectionWrapper conn = LoadConnection(pli.Name, settings.Host, pli.Port);
						// store the real port used for this connection.
						if (pli.Port == "" || pli.Port == null)
							pli.Port = conn.Port;
						pc.connections.Add(conn);
						Trace.WriteLine("Connection created.\n\n");

						Trace.WriteLine("Attempting to create plugin: " + pli.Name);
						pc.plugins.Add(LoadPlugin(pli.Name, conn));
						Trace.WriteLine("Plugin created.\n\n");
					}
					catch (FileNotFoundException e)
					{
						// Only missing assemblies are skipped; if the plugin fails after its
						// connection was added, that connection stays in the collection without a
						// plugin.
						Trace.WriteLine("Can't load plugin or connection: " + pli.Name + "\n" + e.ToString());
					}
				}
			}
			return pc;
		}
	

		/// <summary>
		/// Load a plugin.
		/// </summary>
		/// <param name="name">Plugin name, assembly's name.</param>
		/// <param name="mainConn">The plugin's main connection.</param>
		/// <returns>Plugin instance.</returns>
		public PluginWrapper LoadPlugin(string name, ConnectionWrapper mainConn)
		{
			Assembly ass = Assembly.Load(name);
			// this has to be the same for all plugins
			IPlugin instance = (IPlugin)ass.CreateInstance(name + ".CPlugin");
			return new PluginWrapper(name, instance, mainConn);
		}
		/// <summary>
		/// Loads a connection.
		/// </summary>
		/// <param name="name">Name of the plugin it associates to.</param>
		/// <param name="host">Server hostname.</param>
		/// <param name="port">Server port.</param>
		/// <returns>Connection.</returns>
		public ConnectionWrapper LoadConnection(string name, string host, string port)
		{
			// For a plugin "X", the connection is type "XConnection.XConnection" in assembly
			// "XConnection".
			Assembly ass = System.Reflection.Assembly.Load(name + "Connection");
			// this has to be the same for all plugins.
			IConnection instance = (IConnection)ass.CreateInstance(name + "Connection." + name + "Connection");
			return new ConnectionWrapper(name + "Connection", host, port, instance);
		}
	}
}
