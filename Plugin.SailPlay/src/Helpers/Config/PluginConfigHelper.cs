/*
 * Loads the plugin configuration with a fixed precedence: the XML in the configs directory, then a
 * legacy JSON file next to the assembly, then a base XML next to the assembly, then
 * PluginConfig.Default. Whichever source other than the configs-directory file supplies the
 * config, it is saved there as XML. The next Load therefore stops at the first step, and the
 * legacy and base files are read only until that first save.
 */
using System.IO;
using System.Reflection;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Helpers.Config
{
	static class PluginConfigHelper
	{
		private const string BaseOldConfigFileName = "config.json";

		private const string BaseConfigFileName = "base.sail_play_plugin_config.xml";

		private const string PluginConfigFileName = "sail_play_plugin_config.xml";
		
		public static PluginConfig Load()
		{
			var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PluginConfigFileName);

			PluginConfig config = PluginConfig.Default;

			if (File.Exists(configFilePath))
			{
				// The configs-directory file is returned as read, without saving; a null parse
				// gives Default.
				config = File.ReadAllText(configFilePath).FromXml<PluginConfig>() ?? PluginConfig.Default;

				return config;
			}

			configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseOldConfigFileName);

			if (File.Exists(configFilePath))
			{
				config = File.ReadAllText(configFilePath).FromJson<PluginConfig>() ?? PluginConfig.Default;

				Save(config);

				return config;
			}

			configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);

			if (File.Exists(configFilePath))
			{
				config = File.ReadAllText(configFilePath).FromXml<PluginConfig>() ?? PluginConfig.Default;

				Save(config);

				return config;
			}
			
			Save(config);

			return config;
		}

		private static void Save(PluginConfig config)
		{
			var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PluginConfigFileName);

			File.WriteAllText(configFilePath, config.ToXml());
		}
	}
}
