/*
 * Maps an external POS config onto iiko POS authentication data by copying login, password, port
 * and server field for field.
 */
using Awesome.Iiko.Pos.Models;
using Plugin.Test.App.Models;

namespace Plugin.Test.App.Extensions
{
    public static class ExternalPosConfigExtensions 
    {
        public static IikoPosAuthenticateData ToAuthData(this IExternalPosConfig posConfig)
        {
	        return new IikoPosAuthenticateData()
			          {
				          Login = posConfig.Login,
				          Password = posConfig.Password,
				          Port = posConfig.Port,
				          Server = posConfig.Server   
			          };
	    } 
    }    
}
