/*
 * Entry point the host creates: the constructor sets up Serilog and the plugin context, then
 * starts the plugin with a stack that it fills with disposables. Dispose stops the plugin,
 * disposes the stack's entries in reverse order, and flushes Serilog. Failures at startup are
 * written to the host log and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;

namespace Plugin
{
	[PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
	public sealed class EntryPoint : IFrontPlugin
	{
		/// <summary>
		/// The last entry pushed is the first released in Dispose.
		/// </summary>
		private readonly Stack<IDisposable> subscriptions;

		public EntryPoint()
		{
			subscriptions = new Stack<IDisposable>();
			try
			{
				// The logger and context are set up before Run, so Run starts with both in place.
				InitializeComponents();
				TestPlugin.Plugin.Run(subscriptions, Consts.ReleaseVersion);
			}
			catch (Exception ex)
			{
				// Logged to the host log directly, because the Serilog setup may be what failed.
				PluginContext.Log.Error(ex.Message, ex);
			}
		}

		private void InitializeComponents()
		{
			InitializeLogger();
			TestPlugin.PluginContext.Initialize();
		}

		private static void InitializeLogger()
		{
			Log.Logger = new LoggerConfiguration()
				.Enrich.WithProperty("ProjectName", Consts.ProjectName)
				.Enrich.WithProperty("SourceName", Consts.SourceName)
				.Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
				.Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
				.WriteTo.Http(
					Consts.ElkUrl,
					queueLimitBytes: null)
				.WriteTo.Sentry(o =>
				{
					o.Dsn = Consts.SentryDsn;
					o.SendDefaultPii = true;
					o.StackTraceMode = Sentry.StackTraceMode.Enhanced;
					o.Environment = Consts.ReleaseType;
					o.Release = Consts.ReleaseVersion;
					o.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Error;
					o.MinimumEventLevel = Serilog.Events.LogEventLevel.Error;
					o.DefaultTags.Add("ProjectName", Consts.ProjectName);
					o.DefaultTags.Add("SourceName", Consts.SourceName);
					o.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
					o.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
				})
				.WriteTo.IikoSink()
				.CreateLogger();
		}

		public void Dispose()
		{
			try
			{
				TestPlugin.Plugin.Stop();
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error(ex.Message, ex);
			}

			// Each Dispose is guarded on its own, so one failure does not leave the other entries
			// undisposed.
			while (subscriptions.Any())
				try
				{
					subscriptions.Pop().Dispose();
				}
				catch (Exception ex)
				{
					PluginContext.Log.Error(ex.Message, ex);
				}

			// Runs last, so anything logged by Stop and the disposals can still be flushed.
			Log.CloseAndFlush();
			PluginContext.Log.Info("Plugin stopped.");
		}
	}
}
