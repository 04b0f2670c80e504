namespace Plugin.SailPlay.App.Helpers
{
    using Clients.SailPlay.Extensions;
    using RestSharp;
    using Serilog;
    using System;
    using System.Net;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Реализует функционал для работы с версиями плагина
    /// </summary>
    public static class PluginVersionHelper
    {
        /// <summary>
        /// Получить актуальную версию плагина SailPlay и вернуть в формате "Major.Minor.Patch.Build"
        /// </summary>
        /// <param name="uri">Адрес хоста плагина</param>
        /// <param name="projectName">Имя проекта</param>
        /// <param name="releaseType">Тип выпуска</param>
        public static string GetLastVersion(string uri, string projectName, string releaseType)
            => GetLastVersion(new Uri(uri), projectName, releaseType);

        /// <summary>
        /// Получить актуальную версию плагина SailPlay и вернуть в формате "Major.Minor.Patch.Build"
        /// </summary>
        /// <param name="uri">Адрес хоста плагина</param>
        /// <param name="projectName">Имя проекта</param>
        /// <param name="releaseType">Тип выпуска</param>
        public static string GetLastVersion(Uri uri, string projectName, string releaseType)
        {
            // Failures during the request return null instead of throwing. The string overload
            // builds the Uri before this block, so a malformed string still throws.
            try
            {
                var client = new RestClient(uri);
                // For example, project "A" and release type "b" give the path
                // "A/plugin/b/version".
                var request = new RestRequest(string.Format("{0}/plugin/{1}/version", projectName, releaseType), Method.Get);
                var response = client.Execute(request, Log.Logger);
                // A null response and any status other than 200 both give null.
                if (response?.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                return Regex.Replace(response.Content, "(([\\s{}])*)", "");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while getting the current version of the plugin: {ErrorMessage}", ex.Message);
                return null;
            }
        }
    }
}
