/*
 * Calls three read-only promo-code endpoints with GET query requests, using the RestClient that
 * BaseSailPlayClient builds from the given config. Each method builds its query string, runs it
 * once through the logging Execute extension with no retry, and returns the RestResponse. If
 * building or sending the request throws, the method logs the exception and returns a response
 * that carries it, so callers test ErrorException or IsSuccessful on every path.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;

namespace Clients.SailPlay.Clients
{
    public class PromocodeClient : BaseSailPlayClient, IPromocodeClient
    {
        private const string UriPathForGetPromocodeInfo = "api/v2/promocodes/info";
        private const string UriPathForSearchPromocode = "api/v2/promocodes/search";
        private const string UriPathForGetPromocodesForUser = "api/v2/promocodes/list-for-user";

        public PromocodeClient(SailPlayConfig config) : base(config) { }

        /// <summary>
        /// Looks up one promo code by number; unlike the other two methods, this one adds number
        /// with plain AddParameter, so the parameter is added even when it is null.
        /// </summary>
        public RestResponse<PromocodesResponceContent> GetPromocodeInfo(
            string number)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetPromocodeInfo,
                    Method = Method.Get
                }.AddParameter("number", number);

                return RestClient.Execute<PromocodesResponceContent>(request, Log.Logger);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The request for information on the promo code ended with an error: {ErrorMessage}", ex.Message);
                return new RestResponse<PromocodesResponceContent> { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Searches by number, optionally limited to a user. The number parameter is left out when
        /// it is null.
        /// </summary>
        public RestResponse<PromocodesResponceContent> SearchPromocode(
            string number,
            KeyValuePair<UserIdParam, object>? userIdParam = null)
        {
            try
            {
                var request = new RestRequest()
                {
                    Resource = UriPathForSearchPromocode,
                    Method = Method.Get
                }.AddParameterIfNotNull("number", number);

                // A missing user key sends only the number. When it is given, the enum key becomes
                // the parameter name through its EnumMember value, and the object value is
                // formatted by its runtime type.
                if (userIdParam != null)
                {
                    request.AddParameterIfNotNull(userIdParam.Value);
                }

                return RestClient.Execute<PromocodesResponceContent>(request, Log.Logger);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Promo code search failed: {ErrorMessage}", ex.Message);
                return new RestResponse<PromocodesResponceContent> { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Here the user key is required, but a null value inside the pair still leaves that
        /// parameter out, just as a null number does.
        /// </summary>
        public RestResponse<PromocodesResponceContent> GetPromocodesForUser(
            KeyValuePair<UserIdParam, object> userIdParam,
            string number)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetPromocodesForUser,
                    Method = Method.Get
                }.AddParameterIfNotNull("number", number)
                 .AddParameterIfNotNull(userIdParam);

                return RestClient.Execute<PromocodesResponceContent>(request, Log.Logger);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Request for guest promo code information: {ErrorMessage}", ex.Message);
                return new RestResponse<PromocodesResponceContent> { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }
    }
}
