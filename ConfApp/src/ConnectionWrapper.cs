using System;
using System.Diagnostics;
using Common;

namespace ConfApp
{
	/// <summary>
	/// This class wrapps up the IConnection and also store its requested host and port.
	/// </summary>
	public class ConnectionWrapper : IDisposable
	{
		// Main interface
		IConnection connection;

		/// <summary>
		/// Get the IConnection.
		/// </summary>
		IConnection IConnection{
			get
			{
				return connection;
			}
		}

		/// <summary>
		/// Get my name.
		/// </summary>
		public String Name { get; private set; }

		/// <summary>
		/// Get/Set host i'm attached to.
		/// </summary>
		public String Host { get; set;}

		/// <summary>
		/// Gets/Set host port for connecting to.
		/// </summary>
		public String Port { get; set; }

		private bool is_connected = false;

		/// <summary>
		/// Is the IConnection actually connected.
		/// 
		/// This state is different from the state store in the IConnection, it means that
		/// we have successfully attached the plugin to the main connection.
		///  
		/// </summary>
		public bool IsConnected
		{
			get
			{
				// lockTaken makes sure Exit runs only when Enter actually took the lock, even if
				// an exception interrupts Enter.
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(this.lck, ref lockTaken);
					return is_connected;
				}
				finally
				{
					if (lockTaken)
						System.Threading.Monitor.Exit(this.lck);
				}
			}
			private set
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(this.lck, ref lockTaken);
					is_connected = value;
				}
				finally
				{
					if (lockTaken)
						System.Threading.Monitor.Exit(this.lck);
				}
			}
		}


		// dummy lock
		private object lck = new object();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="host">Host to connect to.</param>
		/// <param name="port">Port used for connecting.</param>
		/// <param name="conn">Instance.</param>
		public ConnectionWrapper(string name, string host, string port, IConnection conn)
		{
			this.Name = name;
			this.connection = conn;
			// An empty or null port falls back to the connection's own default port.
			this.Port = (port == null || port == "") ? (connection.pubGetDefaultPort()) : (port);
			// An empty or null host becomes "localhost".
			this.Host = (host == null || host == "") ? ("localhost") : (host);
			this.IsConnected = false;

		}


		/// <summary>
		/// Dispose us.
		/// </summary>
		public void Dispose()
		{
			Trace.WriteLine("dispose connection " + this.Name);
			// Disconnects before detaching from the plugin; after this the wrapper holds no
			// connection and any further call on it fails.
			this.connection.pubDisconnectFromLoggerServer();
			this.connection.pubDetachFromPlugin();
			this.connection = null;
		}

		/// <summary>
		/// Connect to the plugin communication end.
		/// </summary>
		/// <returns>Did we successfully connect to the plugin.</returns>
		public bool Connect()
		{
			string url = "tcp://" + this.Host + ":" + this.Port;
			try
			{
				// Only socket and URI format errors are caught and turn into a false result; any
				// other exception reaches the caller.
				this.connection.pubConnectToLoggerServer(url);
				this.IsConnected = true;
			}
			catch (System.Net.Sockets.SocketException e)
			{
				Trace.WriteLine("Failed to connect: url=" + url + " " + e.ToString());
				this.IsConnected = false;
			}
			catch (UriFormatException e)
			{
				Trace.WriteLine("Failed to connect: url=" + url + " " + e.ToString());
				this.IsConnected = false;
			}
			return this.IsConnected;
		}


		/// <summary>
		/// Disconnect from plugin.
		/// </summary>
		public void Disconnect()
		{
			connection.pubDisconnectFromLoggerServer();
			this.IsConnected = false;
		}


		/// <summary>
		/// This is for us to check the current connection state. we need to call this to check
		/// the current connection state and maybe reset IsConnected status.
		/// </summary>
		/// <returns>Are we connected.</returns>
		public bool Check()
		{
			// Check can only clear IsConnected; setting it true again needs another Connect.
			if (!connection.pubCheckConnection())
			{
				Trace.WriteLine(this.Name + " was disconnected.");
				this.IsConnected = false;
			}
			return this.IsConnected;
		}


		/// <summary>
		/// Given a ConnectionWrapper object and a PluginWrapper object, check if the ConnectionWrapper object should
		/// be bound with PluginWrapper.
		/// </summary>
		/// <param name="connection">Connection.</param>
		/// <param name="plugin">Plugin.</param>
		/// <returns>Does the connection belong to the plugin?</returns>
		public static bool ConnectionBelongsToPlugin(ConnectionWrapper connection, PluginWrapper plugin)
		{
			// A prefix test: a plugin named "Log" matches "LogConnection", and also any connection
			// named "Logger...".
			return connection.Name.StartsWith(plugin.Name);
		}

		/// <summary>
		/// Attach with a PluginWrapper so that the IConnection is associated with a IPlugin.
		/// </summary>
		/// <param name="plugin">Plugin.</param>
		public void AttachToPlugin(PluginWrapper plugin)
		{
			connection.pubAttachToPlugin(plugin.IPlugin);
		}


		/// <summary>
		/// Hear to plugin for status bar msgs.
		/// </summary>
		/// <returns>Status bar text.</returns>
		public string GetStatusText()
		{
			return this.IConnection.pubGetStatusBarArgs().pubString;
		}


		/// <summary>
		/// Handle plugin visible property change. Our current behavior is to try to prevent
		/// all possible connection stolen by other plugins (so only visible plugin gets the
		/// "status" of connection).
		/// </summary>
		/// <param name="is_visible">Whether plugin is visible.</param>
		public void HandlePluginVisibleChanged(bool is_visible)
		{
			this.IConnection.pubPluginVisibleChanged(is_visible);
		}


		/// <summary>
		/// Get connection state.
		/// </summary>
		/// <returns>One of the values of Common.CommonTypes.State enum.</returns>
		public int GetState()
		{
			return this.IConnection.pubGetServiceState();
		}
	}
}
