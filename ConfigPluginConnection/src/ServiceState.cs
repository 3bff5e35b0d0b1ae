namespace ConfigPluginConnection
{
	/// <summary>
	/// State given to ConfApp by pubGetServiceState; its values are the ones FormMain.prvCheckPlugins
	/// reads: 0 is a normal service, -1 an empty state that leaves its tray icon as it is.
	/// </summary>
	public enum ServiceState
	{
		Stop = -1,
		Active = 0
	}
}
