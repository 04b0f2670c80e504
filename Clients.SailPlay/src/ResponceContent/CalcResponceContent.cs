/*
 * Calculation reply body with applied and possible marketing actions, cart totals and
 * recommendations, plus a helper that flattens the possible actions' rewards into Gift items. The
 * public GetGifts walks from actions to rewards and hands each reward to the private overload,
 * which makes one Gift per SKU. Both methods catch exceptions raised while building the query, log
 * them through Serilog and return an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Clients.SailPlay.ResponceContent
{
    public class CalcResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("marketing_actions_applied")]
        public ReadOnlyCollection<Models.MarketingAction> MarketingActionsApplied { get; set; }
        [JsonProperty("possible_marketing_actions")]
        public ReadOnlyCollection<Models.MarketingAction> PossibleMarketingActions { get; set; }
        [JsonProperty("cart")]
        public Models.CartData Cart { get; set; }
        [JsonProperty("recommendations")]
        public ReadOnlyCollection<string> Recommendations { get; set; }

        public IEnumerable<Models.Gift> GetGifts()
        {
            try
            {
                if (PossibleMarketingActions == null)
                {
                    return Enumerable.Empty<Models.Gift>();
                }
                // Drops null actions, actions without rewards, null rewards and rewards with null
                // or empty Skus, then SelectMany(GetGifts) binds to the private Reward overload;
                // e.g. one reward with GiftPrice 150 and two SKUs yields two Gifts priced 150.
                return PossibleMarketingActions.Where(item => item != null)
                    .Where(item => item.Rewards != null)
                    .SelectMany(item => item.Rewards).Where(item => item != null)
                    .Where(item => item.Skus != null)
                    .Where(item => item.Skus.Any())
                    .SelectMany(GetGifts);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return Enumerable.Empty<Models.Gift>();
            }
        }

        private IEnumerable<Models.Gift> GetGifts(Models.Reward reward)
        {
            try
            {
                if (reward == null)
                {
                    return Enumerable.Empty<Models.Gift>();
                }
                if (reward.Skus == null)
                {
                    return Enumerable.Empty<Models.Gift>();
                }
                // Every SKU of the reward gets the same price, the reward's GiftPrice.
                return reward.Skus.Select(sku => new Models.Gift() { Sku = sku, Price = reward.GiftPrice });
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return Enumerable.Empty<Models.Gift>();
            }
        }
    }
}
