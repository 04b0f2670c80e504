/*
 * XML-serializable plugin settings holding the payment wait in minutes; Default builds a new
 * instance set to 3 on each access.
 */
using System.Xml.Serialization;
using Plugin.Ixtano.App.Interfaces;
namespace Plugin.Ixtano.App.Models
{
    public class IxtanoPluginConfig : IIxtanoPluginConfig
    {
        [XmlElement]
        public int WaitingForPaymentInMinutes { get; set; }

        public static IxtanoPluginConfig Default => new IxtanoPluginConfig
        {
            WaitingForPaymentInMinutes = 3
        };
    }
}
