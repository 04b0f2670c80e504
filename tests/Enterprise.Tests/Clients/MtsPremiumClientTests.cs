/*
 * Runs PremiumClient against the host's mts route to read location data by id and the premium
 * status of a bonus id parsed from a link, and to write a history item for that bonus id. The same
 * client object follows token changes made in place on config: a wrong token gives Unauthorized,
 * and restoring it gives success again.
 */
using System;
using System.Net;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Helpers;
using Clients.MtsPremium.Models;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class MtsPremiumClientTests
    {
        [Fact]
        public void PremiumStatusOfLinkThenOrderInHistory()
        {
            using var host = ServicesHost.Start();
            var config = new MtsConfig { Server = host.BaseUrl + "mts", AuthorizationToken = "mts-token", LocationId = "mts-location-1" };
            var client = new PremiumClient(config, null);

            Assert.Equal("Москва, ул. Тверская, 1", client.GetLocationData("mts-location-1").Data.Address);
            // The Guid is taken from the link's path even though a query string follows it, and
            // the host reports Success for it.
            var link = BonusLinkHelper.GetGuidFromLink("https://premium.example/bonus/3f2a1b40-0000-4000-8000-000000000001?from=qr");
            Assert.Equal(PremiumStatus.Success, client.GetPremiumStatus(link).Data.Status);
            Assert.False(client.GetPremiumStatus(Guid.NewGuid()).IsSuccessful);

            var history = client.SetHistoryItem(link, config.LocationId, Guid.NewGuid(), DateTime.Now, Array.Empty<Preference>());
            Assert.Equal(HttpStatusCode.OK, history.StatusCode);
            // An unknown bonus id gives NotFound as a status code, not an exception, so the status
            // can be checked directly.
            Assert.Equal(HttpStatusCode.NotFound, client.SetHistoryItem(Guid.NewGuid(), config.LocationId, Guid.NewGuid(), DateTime.Now, Array.Empty<Preference>()).StatusCode);

            config.AuthorizationToken = "wrong";
            Assert.Equal(HttpStatusCode.Unauthorized, client.GetLocationData("mts-location-1").StatusCode);
            config.AuthorizationToken = "mts-token";
            Assert.True(client.GetLocationData("mts-location-1").IsSuccessful);
        }
    }
}
