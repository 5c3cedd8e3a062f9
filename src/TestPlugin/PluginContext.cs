using Serilog;

namespace Plugin.TestPlugin
{
	public static class PluginContext
	{
		/// <summary>
		/// The plugin's own log, beside the host's; its events carry the plugin's name.
		/// </summary>
		public static ILogger Log { get; private set; }

		public static void Initialize()
		{
			Log = Serilog.Log.ForContext("PluginName", Consts.PluginName);
		}
	}
}
