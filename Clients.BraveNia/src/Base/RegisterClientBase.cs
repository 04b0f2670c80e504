/*
 * Gives registration clients a logger and a RestClient aimed at the connect URL, with Newtonsoft
 * JSON and no authenticator, so requests carry no Authorization header.
 */
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.BraveNia.Base;

public abstract class RegisterClientBase
{

    public ILogger Logger { get; set; }
    public RestClient RestClient { get; set; }
    
    protected RegisterClientBase(ILogger logger, string connectUrl)
    {
        Logger = logger;
        RestClient = new RestClient(connectUrl).UseNewtonsoftJson();
    }
}
