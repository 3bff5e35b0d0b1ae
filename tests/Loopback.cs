using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace WellavexTests
{
	/// <summary>
	/// One tcp channel on a free loopback port for the whole test run, with the formatter settings of the
	/// programs' .exe.config files (typeFilterLevel Full), so that objects published by a test are
	/// reached at tcp://localhost:Port/&lt;object URI&gt; and events can come back to the test's sinks.
	/// </summary>
	public static class Loopback
	{
		private static TcpChannel prvChannel;
		private static string prvUrl;

		/// <summary>A free port where nothing listens, for a service that is not running.</summary>
		public static int DeadPort
		{
			get
			{
				TcpListener locListener = new TcpListener(IPAddress.Loopback, 0);
				locListener.Start();
				int locPort = ((IPEndPoint)locListener.LocalEndpoint).Port;
				locListener.Stop();
				return locPort;
			}
		}

		public static string Url
		{
			get
			{
				lock (typeof(Loopback))
				{
					if (prvChannel == null)
					{
						IDictionary locProps = new Hashtable();
						locProps["name"] = "wellavex-tests";
						locProps["port"] = 0;
						locProps["bindTo"] = "127.0.0.1";
						BinaryServerFormatterSinkProvider locServer = new BinaryServerFormatterSinkProvider();
						locServer.TypeFilterLevel = TypeFilterLevel.Full;
						prvChannel = new TcpChannel(locProps, new BinaryClientFormatterSinkProvider(), locServer);
						ChannelServices.RegisterChannel(prvChannel, false);
						string locUri = ((ChannelDataStore)prvChannel.ChannelData).ChannelUris[0];
						prvUrl = "tcp://localhost:" + locUri.Substring(locUri.LastIndexOf(':') + 1);
					}
				}
				return prvUrl;
			}
		}
	}
}
