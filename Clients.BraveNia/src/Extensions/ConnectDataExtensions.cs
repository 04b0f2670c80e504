/*
 * Pulls a readable error out of a connect response for RegisterClient, returning null when the
 * response or every error part is absent.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.BraveNia.Models;

namespace Clients.BraveNia.Extensions
{
    public static class ConnectDataExtensions
    {

        /// <summary>
        /// проверка ответа на наличие строкового сообщения об ошибке
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static string TryGetError(this ConnectResponseData response)
        {
            if (response == null)
            {
                return null;
            }

            // Checked in order Terminal, RegistrationToken, Base; the first non-null part wins
            // even if its Message is null, hiding any later part's message.
            var errorItem = new List<Error>()
            {
                response.Terminal,
                response.RegistrationToken,
                response.Base
            }.FirstOrDefault(item => item != null);

            return errorItem?.Message;
        }
    }
}
