/*
 * Declares the user operations of the SailPlay client. Each returns a RestResponse, typed with the
 * parsed content where a body is expected. A user is picked by one UserIdParam key/value pair, or
 * by a phone string in the overloads that take one. CreateUser instead takes a dictionary, so
 * several ids can be sent together.
 */
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Clients.SailPlay.Interfaces
{
    public interface IUserClient
    {
        /// <summary>
        /// CreateUserParam has no members, so only the id dictionary can carry data.
        /// </summary>
        RestResponse<UserData> CreateUser(Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = null);
        /// <summary>
        /// history 1 (the default) returns the last orders and is the cached path.
        /// </summary>
        RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userIdParam, int history = 1);
        RestResponse<UserData> UpdateUser(KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams);
        /// <summary>
        /// Merges the user given by from_card into the one given by to_user_phone.
        /// </summary>
        RestResponse<UserData> MergeUsers(KeyValuePair<FromUserParam, object> fromUserIdParam, KeyValuePair<ToUserParam, object> toUserIdParam);
        RestResponse<UserTagsResponceContent> GetUserTags(string userPhone);
        RestResponse<UserTagsResponceContent> GetUserTags(KeyValuePair<UserIdParam, object> userIdParam);
        RestResponse<ActionsBalanceResponceContent> GetUserActionsBalance(KeyValuePair<UserIdParam, object> userIdParam);
        RestResponse<UserAttributesResponceContent> GetUserAttributes(string userPhone);
        RestResponse AddCustomVar(string userPhone, string key, string value);
        RestResponse<MarketingActionsResponceContent> GetMarketingActions(string userPhone);
    }
}
