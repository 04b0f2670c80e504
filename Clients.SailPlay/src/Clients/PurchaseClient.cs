/*
 * Sends purchase requests to the loyalty service: creating a purchase, deleting one by order
 * number, and a light marketing-action calculation. Each method builds a POST request with a
 * 10-second timeout. It adds the user id pair and each non-null caller parameter, then executes
 * through the shared RestClient and its authenticator. Exceptions become a RestResponse carrying
 * ErrorException and ErrorMessage instead of being thrown. The one exception to this is Calc,
 * which throws for a null parameter dictionary.
 */
using Clients.SailPlay.Base;
using System;
using System.Collections.Generic;
using Serilog;
using RestSharp;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.ResponceContent;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using System.Linq;
using Polly;

namespace Clients.SailPlay.Clients
{
    /// <summary>
    /// Implementation clients for sail play API endpoints.
    /// </summary>
    public class PurchaseClient : BaseSailPlayClient, IPurchaseClient
    {
        #region Predefined request parameters

        #region Path
        private const string UriPathForCreatePurchase = "api/v2/purchases/new";
        private const string UriPathForDeletePurchase = "api/v1/purchases/delete";
        private const string UriPathForCalc = "api/v2/marketing-actions/calc/light";
        #endregion

        #region Params
        private const string NameParamOrderNum = "order_num";
        private const string NameParamDiscountPointsWriteoff = "discount_points_writeoff";
        /// <summary>
        /// Calc always sends discount_points_writeoff with this value, added before the caller's
        /// own Calc parameters.
        /// </summary>
        private const string EmptyDiscountPointsWriteoffValue = "0";
        #endregion

        #endregion

        public PurchaseClient(SailPlayConfig config) : base(config)
        {
        }

        #region CreatePurchase

        /// <summary>
        /// Caller parameters with null values are dropped. When userIdParam is omitted it is a
        /// default pair whose value is null. A null requestParams makes Where throw inside the try,
        /// so it comes back as an error response, not an exception.
        /// </summary>
        public RestResponse<PurchaseResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
        {
            try
            {
                // The 10-second timeout is set on this request, separate from the client-wide
                // 5-second MaxTimeout.
                var request = new RestRequest
                {
                    Resource = UriPathForCreatePurchase,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }
                .AddParameterIfNotNull(userIdParam);
                requestParams.Where(param => param.Value != null).ToList().ForEach(param => request.AddParameterIfNotNull(param));
                
                // Creation goes through SafeExecute with the arguments 25 and 25, unlike Calc,
                // which uses plain Execute.
                return RestClient.SafeExecute<PurchaseResponceContent>(request, Log.Logger, 25, 25);
            }
            catch (Exception e)
            {
                // Exceptions from building or sending the request end here, and the returned
                // response carries the exception, so callers must check ErrorException instead of
                // catching.
                Log.Error(e, "An error occurred while creating the order: {ErrorMessage}", e.Message);
                return new RestResponse<PurchaseResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #region DeletePurchase

        /// <summary>
        ///  Delete an order by order_num.
        /// </summary>
        /// <param name="orderNum">Order ID</param>
        /// <returns>
        ///  deleted: 0/1 - Was the order deleted
        ///  redeemed_points: Number - How many points have been redeemed from the balance
        ///  accrued_points: Number - How many points the user has earned
        ///  wasted_points: Number - How many points The user has consumed
        ///  returned_points: Number - How many points have been returned for the current order
        ///  total_earned_points: Number - How many points did the user have before the order?
        ///  current_earned_points: Number - How many points did the user have after the order?
        /// </returns>
        public RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum)
        { 
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForDeletePurchase,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }
                .AddParameterIfNotNull(NameParamOrderNum, orderNum);

                // Deletion uses SafeExecute with the same 25 and 25 as CreatePurchase.
                return RestClient.SafeExecute<DeletedPurchaseResponceContent>(request, Log.Logger, 25, 25);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while deleting the order: {ErrorMessage}", e.Message);
                return new RestResponse<DeletedPurchaseResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #region Calc

        public RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
        {
            // This check runs before the try, so a null dictionary throws ArgumentNullException to
            // the caller instead of becoming an error response as in CreatePurchase.
            if (requestParams == null)
                throw new ArgumentNullException(nameof(requestParams));
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForCalc,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }
                .AddParameterIfNotNull(NameParamDiscountPointsWriteoff, EmptyDiscountPointsWriteoffValue)
                .AddParameterIfNotNull(userIdParam);
                // Caller values are added after the fixed write-off value and the user id pair,
                // skipping entries whose value is null.
                requestParams.Where(param => param.Value != null).ToList().ForEach(param => { request.AddParameterIfNotNull(param); });

                // Calc uses Execute with the logger rather than SafeExecute.
                return RestClient.Execute<CalcResponceContent>(request, Log.Logger);

            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while calculating preferences: {ErrorMessage}", e.Message);
                return new RestResponse<CalcResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion
    }
}
