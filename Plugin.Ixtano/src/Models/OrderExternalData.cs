/*
 * Generic JSON envelope that wraps any payload under a "data" key.
 */
using Newtonsoft.Json;

namespace Plugin.Ixtano.App.Models
{
    public class OrderExternalData<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
