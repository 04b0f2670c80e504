/*
 * Builds the configuration for the Mts client. It reads the XML file in the configs directory, or
 * else the base XML next to the plugin assembly, or else falls back to MtsConfig.Default. If the
 * result has no authorization token, the token and location are filled from an embedded JSON list
 * matched by the host terminals group id. Load always ends by writing the config to the configs
 * directory, so later loads read that file first.
 */
using System;
using System.IO;
using System.Linq;
using Clients.MtsPremium.Models;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Helpers.MtsAuthorization.Models;
using Serilog;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Helpers.Config
{
	static class MtsConfigHelper
	{
		private const string BaseConfigFileName = "base.mts_config.xml";
		private const string MtsConfigFileName = "mts_config.xml";

		public static MtsConfig Load()
		{
			var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), MtsConfigFileName);

			MtsConfig config = MtsConfig.Default;

			if (File.Exists(configFilePath))
			{
				// A file that parses to null falls back to Default instead of failing.
				config = File.ReadAllText(configFilePath).FromXml<MtsConfig>() ?? MtsConfig.Default;
			}
			else
			{
				configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);

				if (File.Exists(configFilePath))
				{
					config = File.ReadAllText(configFilePath).FromXml<MtsConfig>() ?? MtsConfig.Default;
				}
			}

			// A token already present in the file is kept; only a blank token is filled from the
			// embedded data.
			if (string.IsNullOrWhiteSpace(config.AuthorizationToken))
			{
				var terminalId = PluginContext.Operations.GetHostTerminalsGroup().Id.ToString();
				
				// The Guid's string form is lowercase, so the comparison ignores case to match
				// entries written in either case. The first match wins, and no match leaves
				// LocationId and the token unchanged.
				var mtsClientData = GetAuthenticationData().FirstOrDefault(item => item.TerminalId.Equals(terminalId, StringComparison.OrdinalIgnoreCase));

				if (mtsClientData != null)
				{
					config.LocationId = mtsClientData.LocationId;
					config.AuthorizationToken = mtsClientData.AuthorizationToken;
				}
			}

			Save(config);

			return config;
		}

		/// <summary>
		/// Reads the embedded JSON resource. Any failure, including a missing resource that makes
		/// the StreamReader constructor throw, is logged and gives an empty sequence instead of an
		/// exception.
		/// </summary>
		public static IEnumerable<MtsClientData> GetAuthenticationData()
		{
			try
			{
				var assembly = Assembly.GetExecutingAssembly();

				const string resourcePath = "Plugin.SailPlay.App.Helpers.MtsAuthorization.data.json";

				using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
				using (var reader = new StreamReader(stream))
				{
					var json = reader.ReadToEnd();

					return JsonConvert.DeserializeObject<List<MtsClientData>>(json);
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while getting authorization data from resources: {ErrorMessage}", e.Message);

				return Enumerable.Empty<MtsClientData>();
			}
		}

		public static void Save(MtsConfig config)
		{
			var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), MtsConfigFileName);

			File.WriteAllText(configFilePath, config.ToXml());
		}
	}
}
