/*
 * Exercises the test plug-in from outside in three ways. It calls the plug-in's HTTP server on
 * localhost port 9002 and reads the JSON files its entity checkers write into the data storage
 * directory. It also presses plug-in buttons and opens the payment screen with a ServicesHost on
 * port 7001. The orders endpoint is checked for its token handling, its parameter validation and
 * its results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Plugin.Test.App.Extensions;
using Plugin.Test.App.Helpers;
using Plugin.Test.App.Models;
using Resto.Front.Api.Data.Brd;
using Services;
using Xunit;

namespace Enterprise.Tests.PluginTest
{
    /// <summary>The test plug-in's HTTP server, entity checkers and POS limit examples.</summary>
    public sealed class TestPluginServerTests : TestPluginRun
    {
        /// <summary>
        /// Blocks on the async calls and returns the status code and body together, so a test can
        /// assert either one.
        /// </summary>
        private static (HttpStatusCode, string) Get(string pathAndQuery)
        {
            using (var http = new HttpClient())
            using (var response = http.GetAsync("http://localhost:9002" + pathAndQuery).Result)
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void OrdersServer()
        {
            var token = Guid.NewGuid().ToString("N");
            // A fresh random token goes into the plug-in's config file, and the requests below
            // pass it as the token query parameter.
            File.WriteAllText(Path.Combine(T.ConfigsDirectory, LocalConfigLoader.ConfigFileName), new Config { ServerToken = token }.ToXML());
            var order = T.CreateOrder();
            var (code, body) = Get($"/orders?token={token}&orderId={order.Id}");
            Assert.Equal(HttpStatusCode.OK, code);
            Assert.Contains("\"amount\": \"1\"", body);
            // With isClosed=1 the same order gives an amount of 0.
            Assert.Contains("\"amount\": \"0\"", Get($"/orders?token={token}&orderId={order.Id}&isClosed=1").Item2);
            // An invalid isBill value, and a date range whose start follows its end, are both
            // refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, Get($"/orders?token={token}&isBill=5").Item1);
            Assert.Equal(HttpStatusCode.BadRequest, Get($"/orders?token={token}&dateFrom=2030-01-01&dateTo=2020-01-01").Item1);
            // Wrong or missing tokens give 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Get("/orders?token=12").Item1);
            Assert.Equal(HttpStatusCode.Unauthorized, Get("/orders?token=123").Item1);
            Assert.Equal(HttpStatusCode.Unauthorized, Get("/orders").Item1);

            (code, body) = Get($"/v1/get_old_order?token={token}&orderId={order.Id}&orderNum={order.Number}");
            Assert.Equal(HttpStatusCode.OK, code);
            Assert.Contains(order.Id.ToString(), body);
        }

        [Fact]
        public void EntityCheckersWriteJsonIntoDataFolder()
        {
            // Reads one checker file: the data storage directory, then the folder, then the name
            // plus .json.
            string Json(string folder, string name) => File.ReadAllText(Path.Combine(T.DataStorageDirectory, folder, name + ".json"));
            var stages = new[] { "Создание заказа", "Добавление гостей", "Добавление блюд", "Добавление предоплат", "Перевод заказа в статус пречек", "Оплата заказа" };
            var order = T.LastOrder;
            // Every stage file must contain the id of the run's last order.
            Assert.All(stages, stage => Assert.Contains(order.Id.ToString(), Json("OrderStages", stage)));
            // A storno adds a further stage file with the same order id.
            T.StornoOrder(order.Id);
            Assert.Contains(order.Id.ToString(), Json("OrderStages", "Заказ отменен (сторно)"));
            Assert.Contains("\"Стол 1\"", Json("Tables", "Список столов"));
            Assert.Contains("\"Зал\"", Json("RestaurantSections", "Список Залов"));
        }

        [Fact]
        public void PosLimitNoticeAndIikoCardPayment()
        {
            // The host listens on port 7001 for this test only and stops when the using block
            // ends.
            using (ServicesHost.Start(7001))
            {
                var order = T.CreateOrder();
                Choose(order);
                T.PressButton("Добавить гостя");
                // Pressing the button adds the client found by phone 79000000000 to the order.
                Assert.Equal("79000000000", T.Operations.GetClientById(T.GetOrder(order.Id).CustomerIds.Single()).Phones[0].Value);
                Assert.Contains(T.Messages, m => m.PluginName == "iiko-test" && m.Text.StartsWith("Бонусные лимиты минимум: 10") && m.Text.Contains("максимум: 150"));
                Assert.True(T.OpenPaymentScreen(order.Id)); // the customer has no email: no iikoCard payment
                Assert.Empty(T.GetOrder(order.Id).Payments);

                ((Resto.Front.Api.Stand.Entities.Client)T.Operations.TryGetClientByPhone(T.Credentials, "79000000000")).Phones = new List<IPhone>();
                // With that client's phones cleared just above, the same lookup by phone finds
                // nobody for this order.
                var noClient = T.CreateOrder();
                Choose(noClient);
                T.PressButton("Добавить гостя");
                // No customer is added, and an error message gives the number that was not found.
                Assert.Empty(T.GetOrder(noClient.Id).CustomerIds);
                Assert.Contains(T.Messages, m => m.Kind == "error" && m.Text == "Клиент с номером 79000000000 не найден");

                var withEmail = T.CreateOrder();
                T.Operations.AddClientToOrder(T.Credentials, withEmail, T.Operations.TryGetClientByPhone(T.Credentials, "70000000000"));
                T.OpenPaymentScreen(withEmail.Id);
                // Opened twice; Single shows the second opening adds no further iikoCard payment,
                // and its sum is 150.
                T.OpenPaymentScreen(withEmail.Id);
                Assert.Equal(150m, T.GetOrder(withEmail.Id).Payments.Single(p => p.Type.Name == "iikoCard").Sum);
            }
        }
    }
}
