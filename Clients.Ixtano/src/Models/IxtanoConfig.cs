using System.Xml.Serialization;
using Clients.Ixtano.Interfaces;

namespace Clients.Ixtano.Models
{
    public class IxtanoConfig : IIxtanoConfig
    {
        [XmlElement]
        public string MenuToken { get; set; }
        [XmlElement]
        public string MenuUrl { get; set; }
        [XmlElement]
        public string OrganizationToken { get; set; }
        [XmlElement]
        public string OrganizationUrl { get; set; }
        /// <summary>
        /// Id организации (см. IIxtanoConfig)
        /// </summary>
        [XmlElement]
        public string TerminalId { get; set; }

        /// <summary>
        /// New instance on each access; addresses are placeholders to be set in the configurator.
        /// </summary>
        public static IxtanoConfig Default => new IxtanoConfig
        {
            MenuToken = string.Empty,
            MenuUrl = "https://menu.ixtano.example",
            OrganizationToken = string.Empty,
            OrganizationUrl = "https://organization.ixtano.example",
            TerminalId = string.Empty
        };
    }
}
