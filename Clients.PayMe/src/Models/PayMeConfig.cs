using System.Xml.Serialization;
using Clients.PayMe.Interfaces;

namespace Clients.PayMe.Models
{
    public class PayMeConfig : IPayMeConfig
    {
        [XmlElement]
        public string Server { get; set; }
        [XmlElement]
        public string CashRegisterId { get; set; }
        [XmlElement]
        public string CashRegisterPassword { get; set; }

        /// <summary>
        /// New instance on each access; the address is a placeholder to be set in the configurator.
        /// </summary>
        public static PayMeConfig Default => new PayMeConfig
        {
            Server = "https://payme.example",
            CashRegisterId = string.Empty,
            CashRegisterPassword = string.Empty
        };
    }
}
