/*
 * Generic JSON envelope placing a payment's custom payload under "data".
 */
using Newtonsoft.Json;

namespace Plugin.Ixtano.App.Models
{
    public sealed class PaymentCustomData<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
