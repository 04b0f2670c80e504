using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Clients.ZendeNix.Models;
using Newtonsoft.Json;
using Websocket.Client;

namespace Clients.ZendeNix.Payment
{
    public partial class PaymentClient
    {
        /// <summary>
        /// Opens a websocket to socketServer and sends {"sale_token"} on every (re)connection; the
        /// first notice for that sale token goes to the callback and closes the socket. The socket
        /// is also closed once Settings.PayLifetimeInSecond has passed.
        /// </summary>
        public void SubscribeOnPayCallback(string socketServer, string saleToken, Action<OnPayCallbackResponce> callback)
        {
            var client = new WebsocketClient(new Uri(socketServer));
            var request = JsonConvert.SerializeObject(new OnPayCallbackRequest { SaleToken = saleToken });

            client.ReconnectionHappened.Subscribe(info => client.Send(request));
            client.MessageReceived
                .Where(message => message.Text != null)
                .Subscribe(message =>
                {
                    try
                    {
                        var response = JsonConvert.DeserializeObject<OnPayCallbackResponce>(message.Text);
                        if (response?.SaleToken != saleToken) return;
                        Task.Run(() => client.Dispose());
                        callback?.Invoke(response);
                    }
                    catch (Exception e)
                    {
                        Logger?.Error(e, "Pay callback {Message} failed: {ErrorMessage}", message.Text, e.Message);
                    }
                });

            if (Settings.PayLifetimeInSecond > 0)
            {
                Observable.Timer(TimeSpan.FromSeconds(Settings.PayLifetimeInSecond)).Subscribe(_ => client.Dispose());
            }

            client.Start();
        }
    }
}
