/*
 * Contract implemented by SenderClient for sending an SMS code to a phone.
 */
using Clients.SailPlay.ResponceContent;
using RestSharp;

namespace Clients.SailPlay.Interfaces
{
    public interface ISenderClient
    {
        RestResponse<SmsCodeResponceContent> SendSmsCode(string phone);
    }
}
