/*
 * Fetches a delivery order by id from the delivery API and returns its check id, turning any
 * failure into null after logging it.
 */
using System;
using Clients.BraveNia.Base;
using Clients.BraveNia.Extensions;
using Clients.BraveNia.Interfaces;
using Clients.BraveNia.Models;
using RestSharp;
using Serilog;

namespace Clients.BraveNia.Clients;

public class DeliveryClient : DeliveryClientBase, IDeliveryClient
{
    private readonly string OrderRoute = "/orders/{0}";

    public DeliveryClient(INorvimexClientConfig norvimexClientConfig) : base(norvimexClientConfig)
    {
    }

    public ulong? GetDeliveryCalcId(Guid deliveryOrderId)
    {
        // The Guid is formatted with ToString's default hyphenated form before being put into the
        // route.
        return GetDeliveryCalcId(deliveryOrderId.ToString());
    }
    
    public ulong? GetDeliveryCalcId(string deliveryOrderId)
    {
        try
        {
            var orderRequest = new RestRequest
            {
                Resource = string.Format(OrderRoute, deliveryOrderId),
                Method = Method.Get,
            };

            var norvimexOrderResponse = RestClient.Execute<NorvimexOrder>(orderRequest, Log.Logger);

            // A null Data makes this throw, so an unreadable or failed response also ends up as
            // null through the catch, same as a missing checkin_id.
            return norvimexOrderResponse.Data.CheckinId;
        }
        catch (Exception exception)
        {
            Log.Error(exception, exception.Message);
            return null;
        }
            
    }
        

}
