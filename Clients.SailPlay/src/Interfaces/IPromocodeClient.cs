/*
 * Contract for promo code lookups: by number, by number for a given user, and a search where the
 * user id pair is nullable and may be left out.
 */
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Clients.SailPlay.Interfaces
{
    public interface IPromocodeClient
    {
        RestResponse<PromocodesResponceContent> GetPromocodeInfo(string number);
        RestResponse<PromocodesResponceContent> GetPromocodesForUser(KeyValuePair<UserIdParam, object> userIdParam, string number);
        RestResponse<PromocodesResponceContent> SearchPromocode(string number, KeyValuePair<UserIdParam, object>? userIdParam = null);
    }
}
