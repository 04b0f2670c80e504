/*
 * Contract implemented by PurchaseClient for creating and deleting purchases and running the light
 * calculation. When omitted, the user id pair defaults to an empty KeyValuePair whose value is
 * null.
 */
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Clients.SailPlay.Interfaces
{
    public interface IPurchaseClient
    {
        RestResponse<PurchaseResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default);
        RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum);
        RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default);
    }
}
