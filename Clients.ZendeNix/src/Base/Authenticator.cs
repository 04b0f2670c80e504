/*
 * Adds the API key and user token as headers to each request a RestSharp client sends; the values
 * are copied once in the constructor and the ValueTask returned is already completed.
 */
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Authenticators;

namespace Clients.ZendeNix.Base
{
    public class Authenticator : IAuthenticator
    {
        /// <summary>
        /// Keep these names in step with the literals that ExecuteToLog replaces with *** when it
        /// logs headers.
        /// </summary>
        private const string ApiKeyHeaderName = "api-key";
        private const string UserTokenHeaderName = "user-token";

        private readonly string ApiKey;
        private readonly string UserToken;

        /// <summary>
        /// Авторизатор запросов
        /// </summary>
        /// <param name="apiKey">Ключ авторизации пользователя</param>
        /// <param name="userToken">Токен пользователя</param>
        public Authenticator(string apiKey, string userToken)
        {
            ApiKey = apiKey;
            UserToken = userToken;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            request?
                .AddHeader(ApiKeyHeaderName, ApiKey)
                .AddHeader(UserTokenHeaderName, UserToken);

            return new ValueTask();
        }
    }
}
