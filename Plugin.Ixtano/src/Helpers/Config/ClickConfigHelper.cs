/*
 * Loads and saves the Click settings as XML in the terminal's configs directory. On first load,
 * with no file present, it writes the default settings and returns them.
 */
using System.IO;
using Clients.Click.Models;
using Plugin.Ixtano.App.Extensions;

namespace Plugin.Ixtano.App.Helpers.Config
{
    internal static class ClickConfigHelper
    {
        private const string ConfigFileName = "click_config.xml";

        public static ClickConfig Load()
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            if (File.Exists(filePath))
                return File.ReadAllText(filePath).FromXml<ClickConfig>();
            var config = ClickConfig.Default;
            Save(config);
            return config;
        }

        public static void Save(ClickConfig config)
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            // Overwrites the whole file with the serialized settings.
            File.WriteAllText(filePath, config.ToXml());
        }
    }
}
