/*
 * Logs the plugin's start, with its name and release version, and its stop through
 * PluginContext.Log, which Initialize must set beforehand.
 */
using System;
using System.Collections.Generic;

namespace Plugin.TestPlugin
{
	public static class Plugin
	{
		public static void Run(Stack<IDisposable> subscriptions, string releaseVersion)
		{
			PluginContext.Log.Information("Plugin {PluginName:l} {ReleaseVersion:l} started.", Consts.PluginName, releaseVersion);
		}

		public static void Stop()
		{
			PluginContext.Log.Information("Plugin {PluginName:l} stopping.", Consts.PluginName);
		}
	}
}
