/*
 * Wraps the user endpoints of the loyalty service. It creates, reads, updates and merges users,
 * reads tags, action balances, attributes and marketing actions, and writes one custom variable.
 * Each request is a POST filled from the caller's id pairs or non-null dictionary values, executed
 * through the shared RestClient whose authenticator adds the token. Tags, balances, attributes,
 * marketing actions and user info with history 1 go through CachedExecute with AppCache. The rest
 * call Execute or SafeExecute directly. Exceptions are logged and turned into a RestResponse with
 * ErrorException and ErrorMessage.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Clients.SailPlay.Clients
{
    /// <summary>
    /// Implementation clients for sail play API endpoints.
    /// </summary>
    public class UserClient : BaseSailPlayClient, IUserClient
    {
        #region Predefined request parameters

        #region Path
        /// <summary>
        /// Each path here is relative to the configured server base URL.
        /// </summary>
        private const string UriPathForAdd = "api/v2/users/add";
        private const string UriPathForGetInfo = "api/v2/users/info";
        private const string UriPathForUpdate = "api/v2/users/update";
        private const string UriPathForMerge = "api/v2/users/merge";
        private const string UriPathForGetTagList = "api/v2/users/tags/list";
        private const string UriPathForGetActionsBalance = "api/v2/marketing-actions/balance";
        private const string UriPathForGetUserAttributes = "api/v2/users/attributes/get-values-by-user";
        private const string UriPathForAddCustomVars = "api/v2/users/custom-vars/add";
        private const string UriPathForMarketingActions = "api/v2/marketing-actions/list";
        #endregion

        #region Default values
        /// <summary>
        /// GetUserInfo caches responses only when history equals this value; 0 or any other value
        /// goes straight to the service.
        /// </summary>
        private const int HistoryDefaultValue = 1;

        #endregion

        #endregion

        public UserClient(SailPlayConfig config) : base(config)
        {
        }

        #region Methods

        #region CreateUser

        /// <summary>
        /// Creating a new user entry
        /// </summary>
        /// <param name="userIdParams">User IDs</param>
        /// <param name="requestParams">Request params</param>
        /// <returns>UserData - Object with information about the user</returns>
        public RestResponse<UserData> CreateUser(Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = null)
        {
            try
            {
                // CreateUser sets a 10-second timeout; UpdateUser, MergeUsers and the later read
                // methods set none and rely on the client-wide MaxTimeout.
                var request = new RestRequest
                {
                    Resource = UriPathForAdd,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                };
                // userIdParams is required: a null dictionary makes Where throw inside the try and
                // is returned as an error response, and any pair whose value is null is not sent.
                userIdParams.Where(param => param.Value != null).ToList().ForEach(param => request.AddParameterIfNotNull(param));
                // requestParams is optional; when it is omitted the null-conditional leaves the
                // request with id fields only.
                requestParams?.Where(param => param.Value != null).ToList().ForEach(param => request.AddParameterIfNotNull(param));

                // Creation uses plain Execute, so each call sends a new request.
                return RestClient.Execute<UserData>(request, Log.Logger);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while creating the user: {ErrorMessage}", e.Message);
                return new RestResponse<UserData>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }

        #endregion 

        #region GetUserInfo

        /// <summary>
        /// Get user information by its ID (phone)
        /// </summary>
        /// <param name="userIdParam"></param>
        /// <param name="history">
        /// Request for the list of last 30 customer purchases. Possible values:
        /// 0 - don't return receipts
        /// 1 - return the 30 most recent orders
        /// </param>
        /// <returns>User object</returns>
        public RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userIdParam, int history = HistoryDefaultValue)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetInfo,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }
                .AddParameterIfNotNull(userIdParam)
                .AddParameterIfNotNull(nameof(history), history);
                // Only history 1 is served through the cache, and since history is also a request
                // parameter the cached request always carries history=1; CachedExecute gets null
                // as its logger here.
                if (history == HistoryDefaultValue)
                {
                    return RestClient.CachedExecute<UserData>(request, null, AppCache);
                }
                // Any other history value bypasses the cache and logs through Log.Logger.
                return RestClient.Execute<UserData>(request, Log.Logger);
            }
            catch (Exception e)
            {
                // Errors while building, executing or reading through the cache all end here and
                // are returned, not thrown.
                Log.Error(e, "An error occurred while requesting user information: {ErrorMessage}", e.Message);
                return new RestResponse<UserData>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion
        /// <summary>
        /// Update information about user
        /// </summary>
        /// <param name="userIdParam">User ID</param>
        /// <param name="requestParams">Request params</param>
        /// <returns>UserData - Object with information about the user</returns>
        public RestResponse<UserData> UpdateUser(KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams)
        {
            try
            {
                // No timeout is set on this request, so only the client-wide MaxTimeout limits it.
                var request = new RestRequest
                {
                    Resource = UriPathForUpdate,
                    Method = Method.Post,
                }.AddParameterIfNotNull(userIdParam);
                    // A null requestParams throws inside the try and returns an error response;
                    // null-valued entries are dropped.
                    requestParams.Where(param => param.Value != null).ToList().ForEach(param => request.AddParameterIfNotNull(param));

                    return RestClient.Execute<UserData>(request, Log.Logger);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while updating user data: {ErrorMessage}", e.Message);
                return new RestResponse<UserData>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }

        /// <summary>
        /// Sends both the source and the target user id pair in one request and deserializes the
        /// reply as UserData; neither pair is checked here.
        /// </summary>
        public RestResponse<UserData> MergeUsers(KeyValuePair<FromUserParam, object> fromUserIdParam, KeyValuePair<ToUserParam, object> toUserIdParam)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForMerge,
                    Method = Method.Post,
                }
                .AddParameterIfNotNull(fromUserIdParam)
                .AddParameterIfNotNull(toUserIdParam);

                // Merging uses plain Execute without caching, so each call reaches the service.
                return RestClient.Execute<UserData>(request, Log.Logger);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while merging users: {ErrorMessage}", e.Message);
                return new RestResponse<UserData>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }

        
        #region GetUserTags

        /// <summary>
        /// Get User tags
        /// </summary>
        /// <param name="userPhone">User Phone</param>
        /// <returns>User tags</returns>
        public RestResponse<UserTagsResponceContent> GetUserTags(string userPhone)
        {
            // Convenience overload that wraps the phone as a UserPhone id pair and delegates, so
            // it shares the caching and error handling of the overload below.
            return GetUserTags(new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, userPhone));
        }
        /// <summary>
        /// Get User tags
        /// </summary>
        /// <param name="userIdParam">User ID</param>
        /// <returns>User tags</returns>
        public RestResponse<UserTagsResponceContent> GetUserTags(KeyValuePair<UserIdParam, object> userIdParam)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetTagList,
                    Method = Method.Post,
                }
                .AddParameterIfNotNull(userIdParam);

                // Tags are read through CachedExecute with AppCache and no logger, so a repeated
                // request may be answered without calling the service again.
                return RestClient.CachedExecute<UserTagsResponceContent>(request, null, AppCache);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while getting user tags: {ErrorMessage}", e.Message);
                return new RestResponse<UserTagsResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #region GetUserActionsBalance

        /// <summary>
        /// Get user's actions balance by its ID (phone)
        /// </summary>
        /// <param name="userIdParam">User ID</param>
        /// <returns>User share balance</returns>
        public RestResponse<ActionsBalanceResponceContent> GetUserActionsBalance(KeyValuePair<UserIdParam, object> userIdParam)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForGetActionsBalance,
                    Method = Method.Post,
                }
                .AddParameterIfNotNull(userIdParam);

                // Balance reads share the same cached path as tags, with a null logger.
                return RestClient.CachedExecute<ActionsBalanceResponceContent>(request, null, AppCache);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while getting the user's share balance: {ErrorMessage}", e.Message);
                return new RestResponse<ActionsBalanceResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #region GetUserAttributes

        /// <summary>
        /// Get User Attributes
        /// </summary>
        /// <param name="userPhone">User phone </param>
        /// <returns>User Attributes</returns>
        public RestResponse<UserAttributesResponceContent> GetUserAttributes(string userPhone)
        {
            try
            {
                // This method adds user_phone with plain AddParameter instead of
                // AddParameterIfNotNull.
                var request = new RestRequest
                {
                    Resource = UriPathForGetUserAttributes,
                    Method = Method.Post,
                }
                .AddParameter("user_phone", userPhone);

                // This is the one cached call that passes Log.Logger instead of null.
                return RestClient.CachedExecute<UserAttributesResponceContent>(request, Log.Logger, AppCache);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while getting user attributes: {ErrorMessage}", e.Message);
                return new RestResponse<UserAttributesResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #region AddCustomVar

        /// <summary>
        /// Set a custom variable for a user.
        /// </summary>
        /// <param name="userPhone">user phone number</param>
        /// <param name="key">Variable name</param>
        /// <param name="value">Variable value</param>
        /// <returns>Service response</returns>
        public RestResponse AddCustomVar(string userPhone, string key, string value)
        {
            try
            {
                // The single key and value are serialized as a JSON object string, e.g. key
                // "level" and value "gold" give {"level":"gold"}, sent as the vars field; a null
                // key makes the dictionary initializer throw, which the catch turns into an error
                // response.
                var varsJson = JsonConvert.SerializeObject(new Dictionary<string, string>() { { key, value } });
                var request = new RestRequest
                {
                    Resource = UriPathForAddCustomVars,
                    Method = Method.Post,
                }
                .AddParameter("user_phone", userPhone)
                .AddParameter("vars", varsJson);

                // Custom variables go through SafeExecute with 5 and 0, unlike the 25 and 25 used
                // by purchases, and the result is a non-generic RestResponse with no typed
                // content.
                return RestClient.SafeExecute(request, Log.Logger, 5, 0);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while set user's custom var: {ErrorMessage}", e.Message);
                return new RestResponse
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #region GetMarketingActions

        /// <summary>
        /// Get User Shares
        /// </summary>
        /// <param name="userPhone">User phone </param>
        /// <returns>User Shares</returns>
        public RestResponse<MarketingActionsResponceContent> GetMarketingActions(string userPhone)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathForMarketingActions,
                    Method = Method.Post,
                }
                .AddParameter("user_phone", userPhone);

                // Marketing actions add user_phone with AddParameter like GetUserAttributes, but
                // pass a null logger to CachedExecute.
                return RestClient.CachedExecute<MarketingActionsResponceContent>(request, null, AppCache);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while getting user shares: {ErrorMessage}", e.Message);
                return new RestResponse<MarketingActionsResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion

        #endregion
    }
}
