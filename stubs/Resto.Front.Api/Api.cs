// Stand-in for the front-office host and its Resto.Front.Api plugin API, which cannot be had here:
// only the members the plugin calls, a host log that writes to standard output, and the host's part
// of loading a plugin (create its IFrontPlugin) and unloading it (dispose it).
using System;
using System.Linq;
using System.Reflection;

namespace Resto.Front.Api
{
	public interface IFrontPlugin : IDisposable
	{
	}

	public static class PluginContext
	{
		public static HostLog Log { get; } = new HostLog();
	}

	public sealed class HostLog
	{
		public void Info(string message) => Write("INFO", message);

		public void Warn(string message) => Write("WARN", message);

		public void Error(string message) => Write("ERROR", message);

		public void Error(string message, Exception exception) => Write("ERROR", message + Environment.NewLine + exception);

		private static void Write(string level, string message) => Console.WriteLine(level + " " + message);
	}

	public static class Host
	{
		/// <summary>
		/// Loads the plugin assembly at args[0], creates its IFrontPlugin, and disposes it after Enter.
		/// </summary>
		public static void Main(string[] args)
		{
			var pluginType = Assembly.LoadFrom(args[0]).GetExportedTypes()
				.First(t => typeof(IFrontPlugin).IsAssignableFrom(t) && !t.IsAbstract);
			using ((IFrontPlugin)Activator.CreateInstance(pluginType))
				Console.ReadLine();
		}
	}
}

namespace Resto.Front.Api.Attributes
{
	/// <summary>
	/// Declares the licence module of a plugin for the host; the stand-in host checks no licence.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PluginLicenseModuleIdAttribute : Attribute
	{
		public PluginLicenseModuleIdAttribute(int moduleId)
		{
		}
	}
}
