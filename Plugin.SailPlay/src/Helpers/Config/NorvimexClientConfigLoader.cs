/*
 * Load builds the delivery-service client configuration. If a JSON file sits beside the executing
 * assembly, that file is used. Otherwise the host terminal group id is used to request an access
 * token and API URL from the authorization helper, and the resulting config is checked against the
 * service and the outcome logged. If no credentials come back, an empty config is returned.
 */
namespace Plugin.SailPlay.App.Helpers.Config
{
    using Clients.BraveNia.Models;
    using Newtonsoft.Json;
    using Plugin.SailPlay.App.Helpers.CyvorixAuthorization;
    using Serilog;
    using System.IO;
    using System.Reflection;

    internal static class NorvimexClientConfigLoader
    {
        private const string ConfigFileName = "norvimex_config.json";

        public static INorvimexClientConfig Load()
        {
            // The file is looked for beside the plugin assembly, not in the process working
            // directory.
            var exeDirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(exeDirPath, ConfigFileName);

            if (File.Exists(path))
            {
                Log.Information($"Конфиг с доступом к сервису доставки найден.");
                var json = File.ReadAllText(path);
                return JsonConvert.DeserializeObject<NorvimexClientConfig>(json);
            }
            else
            {
                // The terminal group id is the key for the credential request and is also written
                // to the logs.
                var id = PluginContext.Operations.GetHostTerminalsGroup().Id;
                Log.Information("Конфиг не неайден, попытка получить доступы через id терминала {HostTerminalsGroupId}.", id);

                var clientData = CyvorixAuthorizationHelper.TryGetAuthenticationData(id);

                if (clientData != null)
                {
                    // Only whether a token is present is logged, never the token itself.
                    Log.Information("Authorization token received: {HasAccessToken}", !string.IsNullOrEmpty(clientData.AccessToken));
                    Log.Information("HostTerminalsGroupID: {HostTerminalsGroupId}", id);

                    var config = new NorvimexClientConfig
                    {
                        AccessToken = clientData.AccessToken,
                        ApiUrl = clientData.ApiUrl
                    };

                    var result = CyvorixAuthorizationHelper.CheckToken(config);
                    Log.Information("Check Token result: {StatusCode}", result.StatusCode);

                    if (result.StatusCode != System.Net.HttpStatusCode.NotFound)
                    {
                        Log.Error("Incorrect token TerminalId:{TerminalId} {@RestResponse}", id, result);
                    }
                    // The config is returned whatever the token check reported; the check only
                    // affects logging.
                    return config;
                }
                else
                {
                    // An empty config is returned when no credentials come back, so callers still
                    // receive an object.
                    return new NorvimexClientConfig();
                }
            }
        }
    }
}
