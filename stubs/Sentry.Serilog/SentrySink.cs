// Small replacement for Sentry's Serilog integration, which the package registry here does not serve:
// a Serilog sink that hands events and breadcrumbs on to the Sentry SDK.
using System;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
	/// <summary>
	/// Passes Serilog events to the Sentry SDK: Sentry() fills options through the caller's action
	/// and registers a sink that initializes the SDK; events at or above MinimumEventLevel are
	/// captured, those at or above MinimumBreadcrumbLevel become breadcrumbs.
	/// </summary>
	public static class SentrySinkExtensions
	{
		public static LoggerConfiguration Sentry(
			this LoggerSinkConfiguration loggerConfiguration,
			Action<SentrySerilogOptions> configureOptions)
		{
			var options = new SentrySerilogOptions();
			configureOptions(options);
			return loggerConfiguration.Sink(new SentrySink(options));
		}
	}
}

namespace Sentry.Serilog
{
	public class SentrySerilogOptions : SentryOptions
	{
		public LogEventLevel MinimumBreadcrumbLevel { get; set; }

		public LogEventLevel MinimumEventLevel { get; set; }
	}

	public sealed class SentrySink : ILogEventSink, IDisposable
	{
		private readonly SentrySerilogOptions _options;
		private readonly IDisposable _sdk;

		public SentrySink(SentrySerilogOptions options)
		{
			_options = options;
			_sdk = SentrySdk.Init(options);
		}

		public void Emit(LogEvent logEvent)
		{
			var message = logEvent.RenderMessage();
			var level = ToSentryLevel(logEvent.Level);
			if (logEvent.Level >= _options.MinimumEventLevel)
				SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = message, Level = level });
			if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
				SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)Enum.Parse(typeof(BreadcrumbLevel), level.ToString()));
		}

		/// <summary>
		/// Disposing the SDK sends the events still queued.
		/// </summary>
		public void Dispose() => _sdk.Dispose();

		private static SentryLevel ToSentryLevel(LogEventLevel level)
		{
			switch (level)
			{
				case LogEventLevel.Fatal: return SentryLevel.Fatal;
				case LogEventLevel.Error: return SentryLevel.Error;
				case LogEventLevel.Warning: return SentryLevel.Warning;
				case LogEventLevel.Information: return SentryLevel.Info;
				default: return SentryLevel.Debug;
			}
		}
	}
}
