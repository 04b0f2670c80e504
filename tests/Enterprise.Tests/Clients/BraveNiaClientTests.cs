/*
 * Checks the two-step path of RegisterClient and DeliveryClient against a ServicesHost started for
 * the test. Registration with the right token hands back an access token and an API URL, and a
 * DeliveryClient built from those reads the calculation id of a known order. The second test
 * builds the DeliveryClient directly with a blank or wrong token and expects no id.
 */
using System;
using Clients.BraveNia.Clients;
using Clients.BraveNia.Models;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class BraveNiaClientTests
    {
        [Fact]
        public void ConnectGivesTokenThatReadsCalcIdOfDeliveryOrder()
        {
            using var host = ServicesHost.Start();
            var register = new RegisterClient(Serilog.Core.Logger.None, host.BaseUrl + "bravenia/connect");

            var connect = register.Connect("bravenia-registration-token", Guid.NewGuid().ToString()).Data;
            var delivery = new DeliveryClient(new NorvimexClientConfig { AccessToken = connect.AccessToken, ApiUrl = connect.ApiUrl });

            Assert.Equal(700001UL, delivery.GetDeliveryCalcId(Guid.Parse("9c1e8b30-0000-4000-8000-000000000001")));
            Assert.Null(delivery.GetDeliveryCalcId(Guid.NewGuid()));
            // A wrong registration token comes back as an error text in Content instead of Data.
            Assert.Equal("Registration token is invalid", register.Connect("other", "terminal").Content);
        }

        [Fact]
        public void BlankOrWrongTokenGivesNoCalcId()
        {
            using var host = ServicesHost.Start();
            var order = Guid.Parse("9c1e8b30-0000-4000-8000-000000000001");

            foreach (var token in new[] { " ", "wrong" })
                Assert.Null(new DeliveryClient(new NorvimexClientConfig { AccessToken = token, ApiUrl = host.BaseUrl + "bravenia/" }).GetDeliveryCalcId(order));
        }
    }
}
