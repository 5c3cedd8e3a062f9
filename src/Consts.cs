/*
 * Compile-time constants shared by the plugin: the license module id for the host attribute, plus
 * the release and project values used to configure logging.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/41";
        public const string ElkUrl = "https://logs.example";
        public const string ReleaseVersion = "0.1.63.10";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sdk-v7";
        public const string SourceName = "plugin";
        public const string PluginName = "TestPlugin";
    }
}
