/*
 * Contract of the payment client: create an operation for an amount and receipt items, cancel,
 * return or check by sale token, and subscribe a callback on a socket server.
 */
using System;
using System.Collections.Generic;
using Clients.ZendeNix.Models;
using RestSharp;
using Serilog;

namespace Clients.ZendeNix.Payment
{
    public interface IPaymentClient
    {
        ILogger Logger { get; set; }
        RestClient RestClient { get; set; }
        Settings Settings { get; }

        CancelResponse Cancel();

        CreateResponse Create(decimal cost, List<OrderItem> items);

        ReturnResponse Return(string saleToken);

        CheckPaymentResponse CheckPayment(string saleToken);

        void SubscribeOnPayCallback(string socketServer, string saleToken, Action<OnPayCallbackResponce> callback);
    }
}
