using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace WellavexTests
{
	/// <summary>
	/// One tcp channel on a loopback port for the whole test run, with the formatter settings of the
	/// programs' .exe.config files (typeFilterLevel Full), so that objects published by a test are
	/// reached at tcp://localhost:Port/&lt;object URI&gt; and events can come back to the test's sinks.
	/// </summary>
	public static class Loopback
	{
		public const int Port = 18080;

		/// <summary>A port where nothing listens, for a service that is not running.</summary>
		public const int DeadPort = 18079;

		private static TcpChannel prvChannel;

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
						locProps["port"] = Port;
						locProps["bindTo"] = "127.0.0.1";
						BinaryServerFormatterSinkProvider locServer = new BinaryServerFormatterSinkProvider();
						locServer.TypeFilterLevel = TypeFilterLevel.Full;
						prvChannel = new TcpChannel(locProps, new BinaryClientFormatterSinkProvider(), locServer);
						ChannelServices.RegisterChannel(prvChannel, false);
					}
				}
				return "tcp://localhost:" + Port;
			}
		}
	}
}
