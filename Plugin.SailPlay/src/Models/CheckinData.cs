/*
 * Holds a loyalty guest's identity and confirmed point balance, taken from a SailPlay user record,
 * and turns further SailPlay lookups by phone into display-ready lists: tags, subscriptions,
 * privileges, point and order history, dish lists and personal actions. Each lookup goes through
 * PluginContext.UserClient, logs any exception it catches and falls back to an empty sequence.
 * Most return deferred LINQ queries that run only when the caller enumerates them. The history
 * methods build on GetHistory, and the points history counts back from TotalPoints, so that value
 * must be set first. The last part finds the guest among iiko clients by phone and OriginId,
 * creating one through an edit session when none matches.
 */
using Clients.SailPlay.Enums;
using Clients.SailPlay.ResponceContent;
using Newtonsoft.Json;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Search;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using SailPlayModels = Clients.SailPlay.Models;

namespace Plugin.SailPlay.App.Models
{
    public class CheckinData
    {
        [JsonProperty(PropertyName = "user_phone")]
        public string UserPhone { get; set; }
        [JsonProperty(PropertyName = "origin_user_id")]
        public string OriginId { get; set; }
        [JsonProperty(PropertyName = "total_points")]
        public int TotalPoints { get; set; }
        [JsonProperty(PropertyName = "last_name")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "middle_name")]
        public string MiddleName { get; set; }

        /// <summary>
        /// Copies the user's fields; TotalPoints is the confirmed balance, or 0 when the user has
        /// no Points object.
        /// </summary>
        public static CheckinData Parse(SailPlayModels.UserData userData)
            => new CheckinData
            {
                UserPhone = userData.Phone,
                OriginId = userData.OriginUserId,
                TotalPoints = userData.Points?.Confirmed ?? 0,
                FirstName = userData.FirstName,
                MiddleName = userData.MiddleName
            };

        /// <summary>
        /// Looks the user up by phone and yields null when the response is null; it catches
        /// nothing, so callers such as GetHistory wrap it in their own try.
        /// </summary>
        public SailPlayModels.UserData GetSailPlayUserData()
            => PluginContext.UserClient
                .GetUserInfo(new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, UserPhone), 1)
                ?.Data;

        public IEnumerable<string> GetTags()
        {
            try
            {
                var guestTags = PluginContext
                    .UserClient
                    .GetUserTags(new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, UserPhone))
                    .Data;
                // Only events of kind "flag" that are marked as both chain and campaign events
                // count as tags; any other status falls through to the empty list.
                if (guestTags?.Status == ResponceStatus.Ok)
                    return guestTags
                        .Events
                        .Where(item => item.Kind == "flag" && item.IsChainsEvent && item.IsCampaignsEvent)
                        .Select(item => item.Name);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get guest tags: {ErrorMessage}", exception.Message);
            }

            return new List<string>().AsEnumerable();
        }

        public IEnumerable<SubscriptionItem> GetSubscriptions()
        {
            try
            {
                var marketingActionsResponceContent = PluginContext.UserClient.GetMarketingActions(UserPhone)?.Data;
                // Both responses must be Ok. Each subscription action is then joined to every tag
                // event whose Name equals its tag_name, so an action with no such tag is dropped
                // and one with two matching tags yields two items. Only items with DaysLeft above
                // zero remain.
                var guestTags = PluginContext.UserClient.GetUserTags(UserPhone)?.Data;
                // An action is kept only if its type attribute is "My Subscription" in any letter
                // case and it carries both period and tag_name, which the join and
                // SubscriptionItem.Create read.
                if (marketingActionsResponceContent != null
                    && marketingActionsResponceContent.Status == ResponceStatus.Ok
                    && guestTags?.Status == ResponceStatus.Ok)
                    return marketingActionsResponceContent
                        .MarketingActions
                        .Where(item => item.Attributes.ContainsKey("type"))
                        .Where(item => item.Attributes["type"].Equals("My Subscription", StringComparison.OrdinalIgnoreCase))
                        .Where(item => item.Attributes.ContainsKey("period"))
                        .Where(item => item.Attributes.ContainsKey("tag_name"))
                        .Join(guestTags.Events, action => action.Attributes["tag_name"], tag => tag.Name, SubscriptionItem.Create)
                        .Where(item => item.DaysLeft > 0);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get guest subscriptions: {ErrorMessage}", exception.Message);
            }

            return new List<SubscriptionItem>().AsEnumerable();
        }

        public IEnumerable<PrivilegeItem> GetPrivilege()
        {
            try
            {
                var actionsBalanceResponceContent = PluginContext
                    .UserClient
                    .GetUserActionsBalance(new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, UserPhone))
                    .Data;
                if (actionsBalanceResponceContent?.Status == ResponceStatus.Ok)
                {
                    return actionsBalanceResponceContent
                        .MarketingActionInfo
                        .Where(item =>
                        {
                            // Keeps an action only when exactly one of the three remaining values
                            // is set, so the projection below has a single count to show; an
                            // action with none of them, or with two, is skipped.
                            if (item.RemainingCount.HasValue)
                                return !item.RemainingDiscount.HasValue && !item.RemainingQuantity.HasValue;
                            else if (item.RemainingDiscount.HasValue)
                                return !item.RemainingCount.HasValue && !item.RemainingQuantity.HasValue;
                            else if (item.RemainingQuantity.HasValue)
                                return !item.RemainingCount.HasValue && !item.RemainingDiscount.HasValue;
                            else return false;
                        })
                        .Select(item =>
                        {
                            var privilege = new PrivilegeItem
                            {
                                Description = item.Name
                            };
                            // Each value is cast to int for display. The discount branch gets an
                            // empty prefix, while checks and positions get localized unit strings.
                            if (item.RemainingCount.HasValue)
                            {
                                privilege.Count = (int)item.RemainingCount.Value;
                                privilege.CountPrefix = CultureHelper.GetCultureString("string_pcs_checks");
                            }
                            else if (item.RemainingDiscount.HasValue)
                            {
                                privilege.Count = (int)item.RemainingDiscount.Value;
                                privilege.CountPrefix = "";
                            }
                            else if (item.RemainingQuantity.HasValue)
                            {
                                privilege.Count = (int)item.RemainingQuantity.Value;
                                privilege.CountPrefix = CultureHelper.GetCultureString("string_positions");
                            }
                            return privilege;
                        });
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get guest privileges: {ErrorMessage}", exception.Message);
            }

            return new List<PrivilegeItem>().AsEnumerable();
        }

        public IEnumerable<SailPlayModels.HistoryRow> GetHistory()
        {
            try
            {
                var guestData = GetSailPlayUserData();
                // A null user or any non-Ok status yields an empty history rather than null.
                if (guestData?.Status == ResponceStatus.Ok)
                {
                    return guestData.History;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get guest history: {ErrorMessage}", exception.Message);
            }
            return new List<SailPlayModels.HistoryRow>().AsEnumerable();
        }

        public IEnumerable<PointsHistory> GetPointsHistory()
        {
            try
            {
                var historyRows = GetHistory();
                // A row with points spent on it gets a second entry carrying the spent amount
                // negated. For example, a purchase earning 30 and spending 50 gives a +30
                // "purchase" entry and a -50 "purchase_debited" entry.
                var debitedRows = historyRows
                    .Where(item => item.DebitedPointsDelta > 0)
                    .Select(item => new PointsHistory
                    {
                        DateTime = item.ActionDate.DateTime,
                        OrderNum = PrettifyOrderNum(item.OrderNum),
                        Name = item.Name,
                        Action = "purchase_debited",
                        DeltaPoints = item.DebitedPointsDelta * -1
                    });
                // Every row also appears as itself, with its own action and earned delta.
                var list = historyRows
                    .Select(item => new PointsHistory
                    {
                        DateTime = item.ActionDate.DateTime,
                        OrderNum = PrettifyOrderNum(item.OrderNum),
                        Name = item.Name,
                        Action = item.Action,
                        DeltaPoints = item.PointsDelta
                    })
                    .ToList();
                list.AddRange(debitedRows);
                // Balances are reconstructed backwards from the current total. Entries are sorted
                // newest first, and each gets the balance before its own delta is removed: with a
                // total of 100 and a newest delta of +20, that row shows 100 and the next row
                // shows 80.
                int? points = TotalPoints;
                return list
                    .OrderByDescending(item => item.DateTime)
                    .Select((item, index) =>
                    {
                        // Id is the zero-based position in the newest-first order.
                        item.Id = index;
                        // Purchase titles put the prettified order number into the localized
                        // template; unknown actions get an empty title and the raw name as
                        // description.
                        switch (item.Action)
                        {
                            case "gift_purchase":
                                item.Title = CultureHelper.GetCultureString("string_gift_purchase_history_title");
                                item.Description = CultureHelper.GetCultureString("string_gift_purchase_history_description");
                                break;
                            case "purchase_debited":
                                item.Title = string.Format(CultureHelper.GetCultureString("string_purchase_history_title"), item.OrderNum);
                                item.Description = CultureHelper.GetCultureString("string_purchase_debited_history_description");
                                break;
                            case "purchase":
                                item.Title = string.Format(CultureHelper.GetCultureString("string_purchase_history_title"), item.OrderNum);
                                item.Description = CultureHelper.GetCultureString("string_purchase_history_description");
                                break;
                            case "extra":
                                item.Title = CultureHelper.GetCultureString("string_extra_history_title");
                                item.Description = item.Name;
                                break;
                            case "registration":
                                item.Title = CultureHelper.GetCultureString("string_registration_history_title");
                                item.Description = item.Name;
                                break;
                            default:
                                item.Title = string.Empty;
                                item.Description = item.Name;
                                break;
                        }
                        item.CurrentPointBalance = points;
                        points -= item.DeltaPoints;      // высчитываем баллы для новой табели
                        return item;
                    });
            }
            catch (Exception exception)
            {
                // Only errors raised while building the query are caught here; the projection runs
                // later, when the caller enumerates the result.
                Log.Error(exception, "Failed to get guest history: {ErrorMessage}", exception.Message);
                return new List<PointsHistory>().AsEnumerable();
            }
        }

        public IEnumerable<OrderHistory> GetOrdersHistory()
        {
            try
            {
                // Keeps only "purchase" rows, newest first, with Id starting at 1. Date and time
                // use fixed day.month.year and 24-hour patterns, and the price is shown with two
                // decimals.
                return GetHistory()
                    .Where(item => item.Action == "purchase")
                    .OrderByDescending(item => item.ActionDate)
                    .Select((item, index) => new OrderHistory
                    {
                        Id = index + 1,
                        Date = item.ActionDate.ToString("dd.MM.yyyy"),
                        Time = item.ActionDate.ToString("HH:mm"),
                        OrderNum = PrettifyOrderNum(item.OrderNum),
                        OrderPrice = item.Price.ToString("F2")
                    });
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get guest history: {ErrorMessage}", exception.Message);
                return new List<OrderHistory>().AsEnumerable();
            }
        }

        public IEnumerable<Product> GetFavoriteProducts()
        {
            try
            {
                // Each dish list takes at most six products from the first attribute entry that
                // its selector returns.
                return GetProductListFromUserAttr(result => result.FavouriteDish)
                    .Take(6);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get list of guest's favorite dishes: {ErrorMessage}", exception.Message);
                return new List<Product>().AsEnumerable();
            }
        }

        public IEnumerable<Product> GetRecommendationProducts()
        {
            try
            {
                return GetProductListFromUserAttr(result => result.RecommendedDish)
                    .Take(6);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get list of guest's recommended dishes: {ErrorMessage}", exception.Message);
                return new List<Product>().AsEnumerable();
            }
        }

        public IEnumerable<Product> GetBonusProducts()
        {
            try
            {
                return GetProductListFromUserAttr(result => result.BonusDish)
                    .Take(6);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get list of guest gift dishes: {ErrorMessage}", exception.Message);
                return new List<Product>().AsEnumerable();
            }
        }

        public IEnumerable<MarketingAction> GetPersonalActions()
        {
            try
            {
                // The response is read without a null-conditional, so a null response throws and
                // is caught below.
                var result = PluginContext.UserClient.GetMarketingActions(UserPhone).Data;
                if (result?.Status == ResponceStatus.Ok)
                {
                    // Keeps up to three actions with status 2 and a non-blank name that are either
                    // coupons or personal. In each pair, key and value are tested by separate Any
                    // calls, so they may match on different attributes. Literal backslash-n
                    // sequences in the name become real line breaks.
                    return result
                        .MarketingActions
                        .Where(item => item != null)
                        .Where(item => item.Status == 2)
                        .Where(item => !string.IsNullOrWhiteSpace(item.Name))
                        .Where(item => item.Attributes.Any(attribute => attribute.Key.Equals("type", StringComparison.OrdinalIgnoreCase))
                                && item.Attributes.Any(attribute => attribute.Value.Equals("coupon", StringComparison.OrdinalIgnoreCase))
                            || item.Attributes.Any(attribute => attribute.Key.Equals("Personal", StringComparison.OrdinalIgnoreCase))
                                && item.Attributes.Any(attribute => attribute.Value.Equals("1", StringComparison.OrdinalIgnoreCase)))
                        .Select(item => new MarketingAction
                        {
                            Description = item?.Name?.Replace(@"\n", "\n") ?? CultureHelper.GetCultureString("string_no_description")
                        })
                        .Take(3);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get list of guest's personal shares: {ErrorMessage}", exception.Message);
            }
            return new List<MarketingAction>().AsEnumerable();
        }

        public IClient TryGetOrCreateIikoGuestFromThis(IOperationService operationService)
        {
            IClient client = null;
            try
            {
                // Without both a name and a phone no guest can be created, so null is returned
                // without searching.
                if (string.IsNullOrWhiteSpace(FirstName) ||
                    string.IsNullOrWhiteSpace(UserPhone))
                    return client;
                client = CreateIikoGuestFromThis(operationService);
            }
            catch (EntityAlreadyInUseException)
            {
                // When the entity is in use, the same search-or-create runs again inside
                // TryEditCurrentOrder with the operation service it supplies (Item2). The lambda
                // sets client through the closure.
                PluginContext.Operations.TryEditCurrentOrder(arg => client = CreateIikoGuestFromThis(arg.Item2));
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to link promo code as iikoCard coupon: {ErrorMessage}", exception.Message);
            }
            // Null when inputs are missing, when another exception occurs, or when the retry does
            // not assign a client.
            return client;
        }

        private string PrettifyOrderNum(string orderNum)
        {
            try
            {
                // Keeps the part before the first " / " and prefixes "№", so "1045 / 7" becomes
                // "№1045". A null number gives just "№", since null interpolates as empty.
                return $"№{orderNum?.Split(new string[] { " / " }, 2, StringSplitOptions.None)[0]}";
            }
            catch (Exception exception)
            {
                Log.Warning("Failed to get order number: {ErrorMessage}", exception.Message);
                return CultureHelper.GetCultureString("string_failed_to_get_order_number");
            }
        }

        private IEnumerable<Product> GetProductListFromUserAttr(Func<UserAttributesResult, List<UserAttributesResultValue>> listGenerator)
        {
            try
            {
                // Each guard returns an empty sequence instead of throwing: a non-Ok or missing
                // response, a null Result, no entry from the selector, or a null value.
                var userAttributes = PluginContext.UserClient.GetUserAttributes(UserPhone)?.Data;
                if (userAttributes?.Status != ResponceStatus.Ok)
                    return Enumerable.Empty<Product>();
                if (userAttributes.Result == null)
                    return Enumerable.Empty<Product>();
                // Only the first entry returned by the selector is used.
                var recommendationsAttributeResult = listGenerator(userAttributes.Result).FirstOrDefault();
                if (recommendationsAttributeResult == null)
                    return Enumerable.Empty<Product>();
                var recommendations = recommendationsAttributeResult.Value;
                if (recommendations == null)
                    return Enumerable.Empty<Product>();
                // Each SKU string must parse as a Guid and resolve through Product.Parse. A SKU
                // that fails becomes null and is filtered out, so one bad SKU does not empty the
                // list.
                return recommendations.GetSkus()
                    .Select(item =>
                    {
                        try
                        {
                            return Product.Parse(Guid.Parse(item));
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    })
                    .Where(item => item != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Product>();
            }
        }

        private IClient TryFindIikoGuestFromThis()
        {
            try
            {
                // Searches for an exact main-phone match, then takes the first client whose
                // CardNumber equals OriginId. Returns null if nothing matches or the search
                // throws.
                return PluginContext.Operations
                    .SearchClients(PluginContext.Credentials, UserPhone, SearchType.Equals, ClientFields.MainPhone)
                    .FirstOrDefault(item => item.CardNumber == OriginId);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get guest information: {ErrorMessage}", exception.Message);
            }
            return null;
        }

        private IClient CreateIikoGuestFromThis(IOperationService operationService)
        {
            var guest = TryFindIikoGuestFromThis();
            if (guest == null)
            {
                // When no client matches, one is created with a new Guid, the first name, the
                // phone as the main phone, and OriginId. The given operation service is used if
                // there is one, otherwise the plugin's own.
                var editSession = (operationService ?? PluginContext.Operations).CreateEditSession();
                editSession.CreateClient(Guid.NewGuid(),
                        FirstName,
                        new List<PhoneDto>
                        {
                            new PhoneDto
                            {
                                IsMain = true,
                                PhoneValue = UserPhone
                            }
                        },
                        OriginId,
                        DateTime.Now);
                // The new client exists only after SubmitChanges.
                editSession.SubmitChanges(null);
            }
            // Searches again, so the result comes from the same phone-and-OriginId lookup whether
            // the client already existed or was just created; it is null if the new client does
            // not match that lookup.
            return TryFindIikoGuestFromThis();
        }
    }
}
