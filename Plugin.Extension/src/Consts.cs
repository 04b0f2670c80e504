/*
 * Constants shared across the plugin: the PIN used to authenticate ICredentials, the Sentry DSN,
 * and the project, source and release values that become log properties, Sentry tags and
 * notification titles.
 */
namespace Plugin.Extension
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string IikoUserPin = "<IIKO_USER_PIN>";
        public const string TestTypeKey = "TestPay Key";
        public const string TestTypeName = "TestPay";
        public const string SentryDsn = "https://00000000000000000000000000000000@sentry.example/1";
        public const string ElkUrl = "https://crm4rest.elk.example";

#pragma warning disable S1075
        public const string ReleaseVersion = "0.1.0";
        /// <summary>
        /// Also used as the Sentry environment.
        /// </summary>
        public const string ReleaseType = "test";
#pragma warning restore S1075
        public const string ProjectName = "iiko-test";
        public const string SourceName = "plugin";
        public const string PluginName = "TestPlugin";
    }
}
