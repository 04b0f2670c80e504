/*
 * Socket connection details returned with a created payment: two server addresses and an access
 * token, mapped from snake_case JSON names.
 */
namespace Clients.ZendeNix.Models
{
    public class SocketData
    {
        [Newtonsoft.Json.JsonProperty("socket_server")]
        public string SocketServer { get; set; }

        /// <summary>
        /// Maps web_socket_server.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("web_socket_server")]
        public string WebSocketServer { get; set; }

        [Newtonsoft.Json.JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
