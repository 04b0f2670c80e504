/*
 * Builds the request body for the receipts API. SetMethod and SetParams fill one private Body and
 * return the builder so calls can be chained. GetBody hands back that Body typed as object, so
 * callers serialize it without seeing the nested type.
 */
using Clients.PayMe.Enums;
using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    /// <summary>
    /// Builds the body {"method":"receipts.&lt;name&gt;","params":{...}} posted to the api resource.
    /// </summary>
    public class BodyBuilder
    {
        private readonly Body _body = new Body();

        public BodyBuilder SetMethod(ReceiptsMethod method)
        {
            // The enum member name is lowercased and prefixed, so a member named Create gives
            // "receipts.create".
            _body.Method = $"receipts.{method.ToString().ToLowerInvariant()}";
            return this;
        }

        public BodyBuilder SetParams(BodyParams bodyParams)
        {
            _body.Params = bodyParams;
            return this;
        }

        public object GetBody()
        {
            // This is the builder's own instance, so a later Set call still changes an already
            // returned body.
            return _body;
        }

        private class Body
        {
            [JsonProperty("method")]
            public string Method { get; set; }
            [JsonProperty("params")]
            public BodyParams Params { get; set; }
        }
    }
}
