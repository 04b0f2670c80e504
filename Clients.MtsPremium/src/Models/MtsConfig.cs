using System.Xml.Serialization;
using Clients.MtsPremium.Interfaces;

namespace Clients.MtsPremium.Models
{
    public class MtsConfig : IMtsConfig
    {
        [XmlElement]
        public string Server { get; set; }

        [XmlElement]
        public string AuthorizationToken { get; set; }

        [XmlElement]
        public string LocationId { get; set; }

        /// <summary>
        /// New instance on each access; the token and location are empty until set.
        /// </summary>
        public static MtsConfig Default => new MtsConfig
        {
            Server = "https://api.mts.ru",
            AuthorizationToken = string.Empty,
            LocationId = string.Empty
        };
    }
}
