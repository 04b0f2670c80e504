using System.Xml.Serialization;
using Clients.Click.Interfaces;

namespace Clients.Click.Models
{
    public class ClickConfig : IClickConfig
    {
        [XmlElement]
        public string Server { get; set; }

        [XmlElement]
        public int ServiceId { get; set; }

        [XmlElement]
        public int MerchantId { get; set; }

        [XmlElement]
        public string SecretKey { get; set; }

        [XmlElement]
        public int MerchantUserId { get; set; }

        /// <summary>
        /// New instance on each access; the ids and the key are filled in the configurator.
        /// </summary>
        public static ClickConfig Default => new ClickConfig
        {
            Server = "https://click.example/merchant/",
            SecretKey = string.Empty
        };
    }
}
