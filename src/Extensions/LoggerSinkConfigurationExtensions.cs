/*
 * Adds an IikoSink option to Serilog's WriteTo configuration, which registers a sink that renders
 * messages with the given format provider.
 */
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Plugin.LogEventSinks;

namespace Plugin.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(
            this LoggerSinkConfiguration loggerConfiguration,
            System.IFormatProvider formatProvider = null
        )
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}
