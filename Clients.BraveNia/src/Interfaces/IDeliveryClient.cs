using System;
using Clients.BraveNia.Models;
using RestSharp;

namespace Clients.BraveNia.Interfaces;

/// <summary>
/// Looks up the loyalty receipt number of a delivery order.
/// </summary>
public interface IDeliveryClient
{
    /// <summary>
    /// Получить номер чека из NorvimexOrder.CheckinId
    /// </summary>
    /// <param name="deliveryOrderId"></param>
    /// <returns></returns>
    ulong? GetDeliveryCalcId(Guid deliveryOrderId);
    
    /// <summary>
    /// Получить номер чека из NorvimexOrder.CheckinId, строковый параметр
    /// </summary>
    /// <param name="deliveryOrderId"></param>
    /// <returns></returns>
    ulong? GetDeliveryCalcId(string deliveryOrderId);

}
