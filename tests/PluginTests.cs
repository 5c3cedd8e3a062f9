using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Extensions;
using Sentry;
using Serilog;
using Xunit;

// The tests redirect the console, which is the host log here, or set Serilog's static logger.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
	public class PluginTests
	{
		/// <summary>
		/// The previous writer is restored in finally, so a failing action can't leave later tests
		/// writing into this buffer; RemoveEmptyEntries drops the empty piece after the last
		/// newline.
		/// </summary>
		private static string[] HostLog(Action action)
		{
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void LoadAndUnloadLogToTheHostAndSendErrorsToSentry()
		{
			var sentryEventAfterError = SentryId.Empty;
			var sentryEventAfterWarning = SentryId.Empty;
			var lines = HostLog(() =>
			{
				var plugin = new EntryPoint();
				Assert.True(SentrySdk.IsEnabled);
				Log.Error("Payment failed");
				sentryEventAfterError = SentrySdk.LastEventId;
				Log.Warning("Printer is slow");
				sentryEventAfterWarning = SentrySdk.LastEventId;
				plugin.Dispose();
			});

			Assert.Equal(new[]
			{
				"INFO Plugin TestPlugin 0.1.63.10 started.",
				"ERROR Payment failed",
				"WARN Printer is slow",
				"INFO Plugin TestPlugin stopping.",
				"INFO Plugin stopped.",
			}, lines);
			Assert.NotEqual(SentryId.Empty, sentryEventAfterError);
			// The warning leaves LastEventId unchanged, so only the error reached Sentry.
			Assert.Equal(sentryEventAfterError, sentryEventAfterWarning);
			Assert.False(SentrySdk.IsEnabled);
		}

		[Fact]
		public async Task LoadShipsEventsToTheLogStore()
		{
			// The log store can't be had here: a listener on this machine stands as the proxy to it.
			var proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			// Port 0 let the system pick a free port, read back here for the proxy variable.
			Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://localhost:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
			try
			{
				var request = Task.Run(() =>
				{
					// Only the first line is read: a request through an HTTPS proxy opens with
					// CONNECT to the target host.
					using (var client = proxy.AcceptTcpClient())
						return new StreamReader(client.GetStream()).ReadLine();
				});
				// Unloading flushes the HTTP sink, so the post has been tried when Dispose returns.
				HostLog(() => new EntryPoint().Dispose());
				// Stopping the listener before the await makes a still-pending AcceptTcpClient
				// throw, so the await fails instead of hanging.
				proxy.Stop();
				Assert.Equal("CONNECT logs.example:443 HTTP/1.1", await request);
			}
			finally
			{
				// Clearing the variable keeps later tests from routing through the closed port.
				Environment.SetEnvironmentVariable("HTTPS_PROXY", null);
				proxy.Stop();
			}
		}

		[Fact]
		public void IikoSinkMapsErrorAndFatalToErrorInformationToInfoAndTheRestToWarn()
		{
			var lines = HostLog(() =>
			{
				// With the minimum at Verbose, every call below reaches the sink.
				using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger())
				{
					logger.Error(new InvalidOperationException("drawer jammed"), "Error with exception");
					logger.Error("Error alone");
					logger.Information("Information");
					logger.Fatal("Fatal");
					logger.Warning("Warning");
					logger.Debug("Debug");
					logger.Verbose("Verbose");
				}
			});

			// The exception's text follows its message on a line of its own.
			Assert.Equal("ERROR Error with exception", lines[0]);
			Assert.Equal("System.InvalidOperationException: drawer jammed", lines[1]);
			Assert.Equal(new[]
			{
				"ERROR Error alone",
				"INFO Information",
				"ERROR Fatal",
				"WARN Warning",
				"WARN Debug",
				"WARN Verbose",
			}, lines.Skip(2));
		}
	}
}
