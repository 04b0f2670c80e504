/*
 * Persists an IxtanoConfig as XML in a fixed-name file inside the integration's configs directory.
 * Load and Save each build the same path, so the first Load creates the file through Save and
 * later loads read that file back.
 */
using System.IO;
using Clients.Ixtano.Models;
using Plugin.Ixtano.App.Extensions;

namespace Plugin.Ixtano.App.Helpers.Config
{
    internal static class IxtanoConfigHelper
    {
        private const string ConfigFileName = "ixtano_config.xml";

        /// <summary>
        /// Reads the file when it exists; otherwise writes the defaults to it and returns them.
        /// </summary>
        public static IxtanoConfig Load()
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            if (File.Exists(filePath))
                return File.ReadAllText(filePath).FromXml<IxtanoConfig>();
            var defaultConfig = IxtanoConfig.Default;

            Save(defaultConfig);

            return defaultConfig;
        }

        public static void Save(IxtanoConfig config)
        {
            var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
            // Overwrites any existing file with the whole serialized config.
            File.WriteAllText(filePath, config.ToXml());
        }
    }
}
