using System.Diagnostics;

namespace ConfApp
{
	/// <summary>
	/// This is the class which handles the logics for binding IConnection and IPlugin together.
	/// </summary>
	public class PluginBinder
	{
		/// <summary>
		/// Bind each ConnectionWrapper object in the plugins with it's PluginWrapper.
		/// </summary>
		/// <param name="plugins">Plugins.</param>
		/// <returns></returns>
		public bool Bind(PluginCollection plugins)
		{
			// Every connection is offered to every plugin, so one connection can attach to several
			// plugins.
			foreach (ConnectionWrapper conn in plugins.connections)
			{
				foreach (PluginWrapper plugin in plugins.plugins)
				{
					if (plugin.NeedThisConnection(conn))
					{
						Trace.WriteLine("Binding " + conn.Name + " with " + plugin.Name);
						conn.AttachToPlugin(plugin);
					}
				}
			}

			// Always reports success; binding problems are not detected here.
			return true;
		}
	}
}
