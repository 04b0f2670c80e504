/*
 * Loads and saves the PayMe settings as XML in the terminal's configs directory. When the file is
 * missing, it writes the default settings to disk and returns them.
 */
using System.IO;
using Clients.PayMe.Models;
using Plugin.Ixtano.App.Extensions;

namespace Plugin.Ixtano.App.Helpers.Config
{
    internal static class PayMeConfigHelper
    {
        private const string ConfigFileName = "payme_config.xml";

        public static PayMeConfig Load()
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            if (File.Exists(filePath))
                return File.ReadAllText(filePath).FromXml<PayMeConfig>();
            var config = PayMeConfig.Default;
            Save(config);
            return config;
        }

        public static void Save(PayMeConfig config)
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            // Writes the whole settings object, replacing any earlier file.
            File.WriteAllText(filePath, config.ToXml());
        }
    }
}
