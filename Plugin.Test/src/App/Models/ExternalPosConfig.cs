/*
 * Mutable external POS connection settings. Port is nullable, so it can stay unset when ToAuthData
 * copies it.
 */
namespace Plugin.Test.App.Models
{
    public class ExternalPosConfig : IExternalPosConfig
    {
        public ExternalPosConfig()
        {

        }
        
        public string Login { get; set; }

        public string Password { get; set; }
        
        public string Server { get; set; }
        
        public int? Port { get; set; }
    }
}
