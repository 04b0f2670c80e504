/*
 * Sets up each Ixtano test: a new in-memory terminal per call, one in-process ServicesHost shared
 * by the whole test process, and the plug-in's four configs saved with URLs that point at that
 * host. Before saving, it resets the plug-in's module and drops its cached configs. The other
 * helpers work on that terminal. They build an order with one payment, pick a product by whether
 * the Ixtano menu client knows it, open a pay link as the guest would, and poll for data that is
 * written later. Start has to run first, since the helpers depend on the configs it saves.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Clients.Click.Models;
using Clients.Ixtano.Models;
using Clients.PayMe.Models;
using Plugin.Ixtano;
using Plugin.Ixtano.App.Helpers.Config;
using Plugin.Ixtano.App.Models;
using Plugin.Extension.Extensions;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Stand;
using Serilog;
using Services;

namespace Enterprise.Tests.PluginIxtano
{
    /// <summary>
    /// A fresh terminal with the Ixtano settings pointing at the services stand-in (started once, in-process).
    /// </summary>
    internal static class IxtanoStand
    {
        /// <summary>
        /// Set on the first Start and kept for the rest of the process, so every terminal reaches
        /// the same host and base URL.
        /// </summary>
        private static ServicesHost _services;

        public static Terminal Start(int waitingForPaymentInMinutes = 1)
        {
            _services ??= ServicesHost.Start();
            var terminal = Terminal.Start();
            Log.Logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();
            PluginContext.Controller.ResetModule();
            // Drops anything cached under these keys by an earlier Start, so reads after the saves
            // below see the new values and not a previous test's.
            foreach (var key in new[] { "IxtanoPluginConfig", "ClickConfig", "PayMeConfig", "IxtanoConfig" })
                PluginContext.AppCache.Remove(key);

            var url = _services.BaseUrl;
            IxtanoConfigHelper.Save(new IxtanoConfig { MenuUrl = url + "ixtano/", MenuToken = "ixtano-menu-token", OrganizationUrl = url + "ixtano/", OrganizationToken = "ixtano-organization-token", TerminalId = "5e2f6c20-0000-4000-8000-000000000001" });
            PayMeConfigHelper.Save(new PayMeConfig { Server = url + "payme", CashRegisterId = "payme-cash-register", CashRegisterPassword = "payme-password" });
            ClickConfigHelper.Save(new ClickConfig { Server = url + "click/", ServiceId = 101, MerchantId = 201, MerchantUserId = 301, SecretKey = "click-secret-key" });
            // waitingForPaymentInMinutes defaults to 1; a caller can pass another value to change
            // how long the plug-in waits for payment.
            IxtanoPluginConfigHelper.Save(new IxtanoPluginConfig { WaitingForPaymentInMinutes = waitingForPaymentInMinutes });
            return terminal;
        }

        /// <summary>The first (inMenu) or the first not (!inMenu) of the terminal's products found in the Ixtano menu.</summary>
        public static IProduct Product(Terminal terminal, bool inMenu = true) =>
            terminal.Operations.GetAllProducts().First(p => (PluginContext.MenuItemsClient.GetProduct(p.Id) != null) == inMenu);

        /// <summary>A dining-room order of one product (by number) with one payment item of the given type.</summary>
        public static (IOrder Order, IPaymentItem Item) OrderWithPayment(Terminal terminal, string paymentType, string productNumber = "1001")
        {
            var order = terminal.CreateOrder();
            terminal.AddProduct(order.Id, productNumber);
            // AddPayment hands back the order with the payment added; the earlier snapshot has no
            // payments, and Single throws unless there is exactly one.
            order = terminal.AddPayment(order.Id, paymentType);
            return (order, order.Payments.Single());
        }

        /// <summary>The guest opens the pay link on the phone.</summary>
        public static string GuestPays(string link) => new WebClient().DownloadString(link);

        /// <summary>
        /// Polls read every 200 ms until it returns non-null or the given seconds pass, and returns
        /// null on timeout, so callers assert the result with NotNull; with seconds at zero or
        /// below, read is never called.
        /// </summary>
        public static T WaitFor<T>(Func<T> read, int seconds = 20) where T : class
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                var value = read();
                if (value != null) return value;
            }
            return null;
        }
    }
}
