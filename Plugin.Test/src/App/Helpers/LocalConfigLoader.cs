using System.IO;
using Plugin.Test.App.Extensions;
using Plugin.Test.App.Models;
using Resto.Front.Api;

namespace Plugin.Test.App.Helpers
{
    /// <summary>
    /// Reads config.xml from the plugin configs directory, creating it with defaults on first run.
    /// </summary>
    public static class LocalConfigLoader 
    {
        public const string ConfigFileName = "config.xml";

        public static Config Load(IPluginIntegrationService service)
        {
            var configPath = Path.Combine(service.GetConfigsDirectoryPath(), ConfigFileName);

            if (File.Exists(configPath))
            {
                var configText = File.ReadAllText(configPath);
                // A malformed file makes the XML deserializer throw; the file is not replaced in
                // that case.
                return configText.GetObjectFromXML<Config>(); 
            }
            else
            {
                // First run: advanced logging on, a new MachineId and no ServerToken (the orders
                // server refuses every request until one is set), written out so the next start
                // reads the same id.
                var config = new Config
                {
                    EnableAdvancedLogging = true,
                    MachineId = System.Guid.NewGuid()
                };
                File.WriteAllText(configPath, config.ToXML());
                return config;
            }
        }
    }
}
