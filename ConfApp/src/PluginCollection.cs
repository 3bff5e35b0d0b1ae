using System;
using System.Collections.Generic;

namespace ConfApp
{
	/// <summary>
	/// Plugins collection.
	/// </summary>
	public class PluginCollection : IDisposable
	{
		/// <summary>
		/// All plugins.
		/// </summary>
		public List<PluginWrapper> plugins;
		/// <summary>
		/// All connections.
		/// </summary>
		public List<ConnectionWrapper> connections;

		/// <summary>
		/// Constructor.
		/// </summary>
		public PluginCollection()
		{
			plugins = new List<PluginWrapper>();
			connections = new List<ConnectionWrapper>();
		}
		/// <summary>
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
			// Only drops the lists; the connections themselves are not disposed here.
			plugins = null;
			connections = null;
		}
	}
}
