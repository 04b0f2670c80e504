/*
 * Exercises LoginClient, UserClient, PurchaseClient, PromocodeClient and SenderClient against the
 * host's sailplay/ route, each test starting its own host. Every client is built from Config,
 * whose pin code decides whether login succeeds, and with a bad pin the user read returns no Data.
 * The guest is mostly addressed by phone. The tests cover profile reads and updates, card creation
 * and merging, cart calculation, spending and giving back points, promocodes, SMS codes, and how
 * reads are cached.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class SailPlayClientTests
    {
        /// <summary>
        /// The host knows this guest's phone and starts it with 500 confirmed points.
        /// </summary>
        private const string Guest = "79000000001";
        private static readonly KeyValuePair<UserIdParam, object> ByPhone = new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, Guest);

        /// <summary>
        /// A fresh config for each client; the default pin is the one the host accepts, and any
        /// other makes login fail.
        /// </summary>
        private static SailPlayConfig Config(ServicesHost host, string pin = "1234") => new SailPlayConfig
        {
            Server = host.BaseUrl + "sailplay/", StoreDepartmentId = "1001", StoreDepartmentKey = "sailplay-department-key", PinCode = pin
        };

        [Fact]
        public void LoginTokenIsRequiredOnPosts()
        {
            using var host = ServicesHost.Start();

            Assert.Equal(ResponceStatus.Ok, new LoginClient(Config(host)).Login().Data.Status);
            Assert.Equal(ResponceStatus.Error, new LoginClient(Config(host, "0000")).Login().Data.Status);
            // With the same wrong pin the user read gives null Data rather than an Error status.
            Assert.Null(new UserClient(Config(host, "0000")).GetUserInfo(ByPhone, 0).Data);
            Assert.Equal(ResponceStatus.Ok, new UserClient(Config(host)).GetUserInfo(ByPhone, 0).Data.Status);
        }

        [Fact]
        public void GuestProfileActionsAndCard()
        {
            using var host = ServicesHost.Start();
            var users = new UserClient(Config(host));

            // Passing 0 as the second argument gives an uncached read; calls without it are the
            // cached ones, as the purchase test shows.
            Assert.Equal(500, users.GetUserInfo(ByPhone, 0).Data.Points.Confirmed);
            var update = new Dictionary<UpdateUserParam, object> { { UpdateUserParam.Firstname, "Пётр" }, { UpdateUserParam.Sex, Gender.Male } };
            Assert.Equal("Пётр", users.UpdateUser(ByPhone, update).Data.FirstName);
            Assert.Equal("flag", users.GetUserTags(ByPhone).Data.Events.Single().Kind);
            Assert.Equal(2, users.GetUserActionsBalance(ByPhone).Data.MarketingActionInfo.Single().RemainingCount);
            Assert.Equal(2, users.GetUserAttributes(Guest).Data.Result.FavouriteDish.Single().Value.GetSkus().Count());
            Assert.Equal(2, users.GetMarketingActions(Guest).Data.MarketingActions.Count);
            Assert.True(users.AddCustomVar(Guest, "check-in start", "2026-01-01").IsSuccessful);

            // A new card is created on its own, then joined to the phone's guest.
            var card = new Dictionary<UserIdParam, object> { { UserIdParam.PhoneOrCard, "1000000009" } };
            Assert.Equal(ResponceStatus.Ok, users.CreateUser(card).Data.Status);
            Assert.Equal(ResponceStatus.Error, users.CreateUser(card).Data.Status);
            // After the card is merged into the phone's guest, a lookup by card number finds that
            // guest's phone.
            var merged = users.MergeUsers(new KeyValuePair<FromUserParam, object>(FromUserParam.Card, "1000000009"), new KeyValuePair<ToUserParam, object>(ToUserParam.Phone, Guest)).Data;
            Assert.Equal(Guest, merged.Phone);
            Assert.Equal(Guest, users.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, "1000000009"), 0).Data.Phone);
        }

        [Fact]
        public void PurchaseSpendsAndEarnsPointsAndDeleteGivesThemBack()
        {
            using var host = ServicesHost.Start();
            var purchases = new PurchaseClient(Config(host));
            var users = new UserClient(Config(host));
            var cart = new Dictionary<int, Product> { { 1, new Product { Sku = "d0000000-0000-0000-0000-000000000001", Price = 200, Quantity = 1 } } };

            // With PROMO10 the price of 200 drops to 180, and the points usable on this cart are
            // capped at 90, which is half of 180.
            var calc = purchases.Calc(new Dictionary<CalcParam, object> { { CalcParam.Cart, cart }, { CalcParam.PromoCode, new[] { "PROMO10" } }, { CalcParam.Verbose, 1 } }, ByPhone).Data.Cart;
            Assert.Equal(180, calc.Positions.Single().NewPrice);
            Assert.Equal(90, calc.TotalDiscountPointsMaxForUser);

            // This read omits the 0, so the 500 it returns is cached and is still what the read
            // after the purchase returns.
            Assert.Equal(500, users.GetUserInfo(ByPhone).Data.Points.Confirmed);
            var purchase = new Dictionary<CreatePurchaseParam, object>
            {
                { CreatePurchaseParam.Id, "1 / order" }, { CreatePurchaseParam.Cart, cart }, { CreatePurchaseParam.PointSum, 100 }, { CreatePurchaseParam.Paid, 1 }
            };
            Assert.Equal(ResponceStatus.Ok, purchases.CreatePurchase(purchase, ByPhone).Data.Status);
            // 500 minus the 100 points spent leaves 400, and the extra 5 are points earned by the
            // purchase.
            Assert.Equal(405, users.GetUserInfo(ByPhone, 0).Data.Points.Confirmed);
            // history=1 is served from the client's cache for 30 s.
            Assert.Equal(500, users.GetUserInfo(ByPhone).Data.Points.Confirmed);

            // Deleting the purchase restores 500 points, and a second delete of the same id finds
            // nothing.
            Assert.Equal(ResponceStatus.Ok, purchases.DeletePurchase("1 / order").Data.Status);
            Assert.Equal(500, users.GetUserInfo(ByPhone, 0).Data.Points.Confirmed);
            Assert.Equal("Purchase not found", purchases.DeletePurchase("1 / order").Data.Message);

            // A purchase can be made from a calc id alone; 700001 is the id DeliveryClient reads
            // for the known order, and the host prices it at 300.
            var byCalc = new Dictionary<CreatePurchaseParam, object> { { CreatePurchaseParam.Id, "2 / delivery" }, { CreatePurchaseParam.CalcId, 700001UL }, { CreatePurchaseParam.Paid, 1 } };
            Assert.Equal(300, purchases.CreatePurchase(byCalc).Data.Purchase.Price);
        }

        [Fact]
        public void PromocodesAndSmsCode()
        {
            using var host = ServicesHost.Start();
            var promocodes = new PromocodeClient(Config(host));

            // The guest can apply the code found by this search, while OLDCODE is known but cannot
            // be applied.
            Assert.True(promocodes.SearchPromocode("promo10", ByPhone).Data.Promocodes.Single().CanBeApplied);
            Assert.False(promocodes.GetPromocodeInfo("OLDCODE").Data.Promocodes.Single().CanBeApplied);
            Assert.Equal("PROMO10", promocodes.GetPromocodesForUser(ByPhone, null).Data.Promocodes.Single().Number);
            // The SMS code is checked only for its form: exactly four digits.
            Assert.Matches("^[0-9]{4}$", new SenderClient(Config(host)).SendSmsCode(Guest).Data.SmsCode);
        }

        [Fact]
        public void CachedReadsKeepParametersApartAndAskAgainAfterAnErrorAndRetriesNeedNoLogger()
        {
            using var host = ServicesHost.Start();
            var users = new UserClient(Config(host));
            var card = new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, "1000000009");

            // The phone's digits sent as a card number are another request.
            Assert.Equal(ResponceStatus.Ok, users.GetUserInfo(ByPhone).Data.Status);
            Assert.Equal(ResponceStatus.Error, users.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, Guest)).Data.Status);

            // An error is not served again from the cache: a card issued since is found at once.
            Assert.Equal(ResponceStatus.Error, users.GetUserInfo(card).Data.Status);
            users.CreateUser(new Dictionary<UserIdParam, object> { { UserIdParam.PhoneOrCard, "1000000009" } });
            Assert.Equal(ResponceStatus.Ok, users.GetUserInfo(card).Data.Status);

            // With a null logger and nothing listening on port 1, SafeExecute still returns a
            // response carrying the connection error instead of throwing.
            var unreachable = new RestClient("http://127.0.0.1:1/").SafeExecute<LoginResponceContent>(new RestRequest("login"), null, 1, 0);
            Assert.NotNull(unreachable.ErrorException);
        }
    }
}
