/*
 * Contract for external POS connection settings. ToAuthData turns these settings into iiko POS
 * authentication data.
 */
using System.Xml.Serialization;

namespace Plugin.Test.App.Models
{
    public interface IExternalPosConfig
    {
        string Login { get; set; }
        
        string Password { get; set; }
        
        int? Port { get; set; }
        
        string Server { get; set; }
    }
}
