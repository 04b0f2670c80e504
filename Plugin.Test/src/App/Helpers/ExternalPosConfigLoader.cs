/*
 * Returns a fixed external POS config for port 7001 on the local machine. Nothing is read from
 * disk or from settings.
 */
using Plugin.Test.App.Extensions;
using Plugin.Test.App.Models;

namespace Plugin.Test.App.Helpers
{
    public static class ExternalPosConfigLoader 
    {
	    public static ExternalPosConfig Load()
	    {
            return new ExternalPosConfig()
                       {
                           Login = "<login>",
                           Password = "<password>",
                           Port = 7001,
                           Server = "127.0.0.1"
                       };
	    } 
    }    
}
