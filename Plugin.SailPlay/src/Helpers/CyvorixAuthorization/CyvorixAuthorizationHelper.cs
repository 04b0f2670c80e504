/*
 * Resolves connection data for the delivery client and sends a request to try a given
 * configuration. TryGetAuthenticationData looks up the embedded JSON list by terminals group id.
 * On no match, it reads a JSON file in the configs directory and accepts it only when both
 * AccessToken and ApiUrl are non-blank; every failure path returns null. CheckToken sends one
 * authenticated GET built from the given config and returns the response without interpreting it.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Plugin.SailPlay.App.Helpers.CyvorixAuthorization.Models;
using Newtonsoft.Json;
using Clients.BraveNia.Clients;
using Clients.BraveNia.Extensions;
using Clients.BraveNia.Models;

namespace Plugin.SailPlay.App.Helpers.CyvorixAuthorization
{
	public static class CyvorixAuthorizationHelper
	{
		private const string ConfigFileName = "norvimex_config.json";

		public static RestResponse<NorvimexOrder> CheckToken(INorvimexClientConfig norvimexClientConfig)
		{
			var request = new RestRequest()
			{
				Resource = string.Format("/orders/{0}", 99999999), // id отсутствует
				Method = Method.Get
			};

			// A new client is built per call, with an authenticator made from the same argument,
			// so the URL and credentials used come only from norvimexClientConfig.
			var client = new RestClient(norvimexClientConfig.ApiUrl)
			{
				Authenticator = new DeliveryClientAuthenticator(norvimexClientConfig)
			}
				.UseNewtonsoftJson();

			return client.Execute<NorvimexOrder>(request, Log.Logger);
		}

		/// <summary>
		/// Any failure, such as a missing resource or malformed JSON, is logged and gives an empty
		/// sequence.
		/// </summary>
		public static IEnumerable<CyvorixClientData> GetAuthenticationData()
		{
			try
			{
				var assembly = Assembly.GetExecutingAssembly();

				const string resourcePath = "Plugin.SailPlay.App.Helpers.CyvorixAuthorization.data.json";

				using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
				using (var reader = new StreamReader(stream))
				{
					var json = reader.ReadToEnd();

					return JsonConvert.DeserializeObject<List<CyvorixClientData>>(json);
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while getting authorization data from resources: {ErrorMessage}", e.Message);

				return Enumerable.Empty<CyvorixClientData>();
			}
		}

		/// <summary>
		/// TerminalId is a Guid, so the match is exact; the result is null when no entry matches.
		/// </summary>
		public static CyvorixClientData GetAuthenticationData(Guid terminalsGroupId)
		{
			return GetAuthenticationData().FirstOrDefault(item => item.TerminalId == terminalsGroupId);
		}

		public static CyvorixClientData TryGetAuthenticationData(Guid terminalsGroupId)
		{
			try
			{
				var clientConfig = GetAuthenticationData(terminalsGroupId);

				if (clientConfig == null)
				{
					var filePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);

					if (File.Exists(filePath))
					{
						var content = File.ReadAllText(filePath);

						// The file's TerminalId is not compared with the requested group, so a
						// valid file applies to any group without an embedded entry.
						var norvimexClientConfig = JsonConvert.DeserializeObject<CyvorixClientData>(content);

						if (!string.IsNullOrWhiteSpace(norvimexClientConfig.AccessToken) && !string.IsNullOrWhiteSpace(norvimexClientConfig.ApiUrl))
						{
							return norvimexClientConfig;
						}
						else
						{
							return null;
						}
					}
					else
					{
						return null;
					}
				}

				return clientConfig;
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while trying to get authorization data: {ErrorMessage}", e.Message);

				return null;
			}
		}
	}
}
