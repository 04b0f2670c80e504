/*
 * Loads and saves the Ixtano plugin settings as XML in the terminal's configs directory. When no
 * file exists yet, the defaults are written out first and then returned.
 */
using System.IO;
using Plugin.Ixtano.App.Extensions;
using Plugin.Ixtano.App.Models;

namespace Plugin.Ixtano.App.Helpers.Config
{
    internal static class IxtanoPluginConfigHelper
    {
        private const string ConfigFileName = "ixtano_plugin_config.xml";

        public static IxtanoPluginConfig Load()
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            if (File.Exists(filePath))
                return File.ReadAllText(filePath).FromXml<IxtanoPluginConfig>();
            var config = IxtanoPluginConfig.Default;
            Save(config);
            return config;
        }

        public static void Save(IxtanoPluginConfig config)
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            // Replaces the file's contents completely with the current settings.
            File.WriteAllText(filePath, config.ToXml());
        }
    }
}
