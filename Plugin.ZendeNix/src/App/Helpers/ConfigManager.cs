/*
 * Loads plugin settings from config.json in the plugin assembly's own folder, and reads and writes
 * a register key file kept in the host's configs directory. Both loaders parse the same
 * config.json into different models, so one file carries both sets of keys. When the file is
 * absent, each loader builds hard-coded defaults instead. ZendeNixConfigLoad then sets PosKey from
 * the key file in both branches. Key file failures are logged and turned into null or false, while
 * errors reading or parsing config.json reach the caller.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Plugin.ZendeNix.App.Models;
using Serilog;

namespace Plugin.ZendeNix.App.Helpers
{
    /// <summary>
    /// Работа с файлом конфигурации
    /// </summary>
    static class ConfigManager
    {
        /// <summary>
        /// Имя файла метаданных
        /// </summary>
        public const string ConfigFileName = "config.json";
        
        /// <summary>
        /// Имя файла ключа кассы
        /// </summary>
        private const string PosKeyFileName = "pos_fps.key";

        /// <summary>
        /// Загрузка файла конфигурации плагина
        /// </summary>
        public static IPluginConfig PluginConfigLoad()
        {
                // Uses the executing assembly's location, so config.json is found beside the
                // plugin DLL whatever the host's working directory is.
                var pluginFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var fileName = Path.Combine(pluginFolder, ConfigFileName);

                if (File.Exists(fileName))
                {
                    var json = File.ReadAllText(fileName);
                    // Keys missing from the JSON keep PluginConfig's initializers, so extended
                    // logging stays on unless the file turns it off.
                    return JsonConvert.DeserializeObject<PluginConfig>(json);
                }

                return new PluginConfig
                {
                    IsEnabledExtendedLogging = true,
                    UpdateServer = ""
                };
        }
        
        /// <summary>
        /// Загрузка файла ключа кассы и фискального накопителя
        /// </summary>
        private static string PosKeyLoad()
        {
            try
            {
                // The key file sits in the host-supplied configs directory, not beside
                // config.json, and the integration service is resolved through PluginContext.
                var posKeyPath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PosKeyFileName);

                if (File.Exists(posKeyPath))
                {
                    return File.ReadAllText(posKeyPath);
                }
                // Null is returned both here and after a read error, so callers cannot tell a
                // missing key from a failed read.
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e, "При попытке прочитать файл с ключем кассы произошел сбой: {ExMessage}", e.Message);
                return null;
            }
        }
        
        /// <summary>
        /// Сохранение файла ключа кассы и фискального накопителя
        /// </summary>
        public static bool PosKeySave(string key)
        {
            try
            {
                var posKeyPath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PosKeyFileName);
                // The false argument overwrites any previous key rather than appending, and
                // disposing the writer flushes it before true is returned.
                using (var writer = new StreamWriter(posKeyPath, false))
                {
                    writer.Write(key);
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "При сохранении ключа кассы произошел сбой {ExMessage}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Загрузка файла конфигурации плагина
        /// </summary>
        public static IZendeNixConfig ZendeNixConfigLoad()
        {
            var pluginFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var fileName = Path.Combine(pluginFolder, ConfigFileName);

            // The two default paths differ: with no file the lifetime is set to 240 seconds (4
            // minutes), but a file that omits the key gets the 600-second initializer.
            if (File.Exists(fileName))
            {
                var json = File.ReadAllText(fileName);
                // Keys absent from the JSON keep the model's initializers: ManualPayment false,
                // UseVoiceTemplate true.
                var zendeNixConfig = JsonConvert.DeserializeObject<ZendeNixConfig>(json);
                
                // Загрузка файла ключа кассы
                zendeNixConfig.PosKey = PosKeyLoad();
                
                return zendeNixConfig;
            }

            // Defaults used only when config.json is absent; the saved register key is still read.
            return new ZendeNixConfig
            {
                PosKey = PosKeyLoad(),
                MachineToken = "",
                Server = "https://tester.example/",
                ApiKey = "YOUR_API_KEY",
                UserToken = "YOUR_USER_TOKEN",
                PayLifetimeInSecond = (int)TimeSpan.FromMinutes(4).TotalSeconds,
                EnabledLogo = false,
                UseVoiceTemplate = true,
            };
        }
    }
}
