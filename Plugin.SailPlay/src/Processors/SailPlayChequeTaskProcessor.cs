/*
 * Adds a printed loyalty summary after a cheque for orders that carry a SailPlay calculation. Only
 * BeforeDoCheckAction does any work; every other cheque, pay-in, pay-out and report hook is empty.
 * Register creates one instance and hands it to PluginContext.Operations, logging the outcome.
 * BeforeDoCheckAction loads the order, reads the calculation, spent points, discount, gifts and
 * check-in data through order extension methods, and builds one XML markup tree. The tree has up
 * to four sections: text blocks, gifts, discount breakdown and bonus balance. That tree is
 * returned as the AfterCheque document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Clients.SailPlay.ResponceContent;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Processors
{
    /// <summary>
    /// <see cref="MarshalByRefObject"/>
    /// </summary>
    public sealed class SailPlayChequeTaskProcessor : MarshalByRefObject, IChequeTaskProcessor
    {
        /// <summary>
        /// Свойство для определения важности данного обработчика.
        /// </summary>
        public Boolean IsPrimary => false;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SailPlayChequeTaskProcessor()
        {
        }

        /// <summary>
        /// Неограниченное время жизни удалённого объекта.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Функция, вызывающася перед внесением денег в кассу.
        /// </summary>
        public void BeforePayIn(
            ICashRegisterInfo device,
            Decimal sumToPayIn,
            Boolean isCloseSession,
            IUser cashier,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася перед выемкой денег из кассы.
        /// </summary>
        public void BeforePayOut(
            ICashRegisterInfo device,
            Decimal availableSum,
            ref Decimal sumToPayOut,
            Boolean isCloseSession,
            IUser cashier,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася после совершения операции.
        /// </summary>
        public void AfterDoCheckAction(
            ChequeTask chequeTask,
            PostResult result,
            ICashRegisterInfo device,
            IViewManager viewManager)
        {
        }


        /// <summary>
        /// Функция, вызывающася после внесения денег в кассу.
        /// </summary>
        public void AfterPayIn(
            ICashRegisterInfo device,
            Decimal sum,
            PostResult result,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася после выемки денег из кассы.
        /// </summary>
        public void AfterPayOut(
            ICashRegisterInfo device,
            Decimal sum,
            PostResult result,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася после совершения х-отчета.
        /// </summary>
        public void AfterXReport(
            ICashRegisterInfo device,
            PostResult result,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася после совершения Z-отчета.
        /// </summary>
        public void AfterZReport(
            ICashRegisterInfo device,
            PostResult result,
            IUser authUser,
            IViewManager viewManager)
        {
        }


        /// <summary>
        /// Функция, вызывающася перед совершением x-отчета. 
        /// </summary>
        public void BeforeXReport(
            ICashRegisterInfo device,
            IUser authUser,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася перед совершением Z-отчета.
        /// </summary>
        public void BeforeZReport(
            ICashRegisterInfo device,
            Decimal cashRest,
            IUser authUser,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Функция, вызывающася перед выполнением операции.
        /// </summary>
        public BeforeDoCheckActionResult BeforeDoCheckAction(
            ChequeTask chequeTask,
            ICashRegisterInfo device,
            CashRegisterChequeExtensions chequeExtensions,
            IViewManager viewManager)
        {
            // Any failure that is not caught by a section's own handler lands here, is logged, and
            // yields an empty result instead of propagating to the host.
            try
            {
                Log.Information(
                    "{MethodName} {@Device}",
                    nameof(BeforeDoCheckAction),
                    device);
                // A task without an order id gets the default result, so no extra document is
                // attached.
                if (chequeTask == null || chequeTask.OrderId == Guid.Empty)
                    return default;

                var order = PluginContext.Operations.GetOrderById(chequeTask.OrderId);
                // The root element collects every section as a child, so the printed order follows
                // the order of the try blocks below.
                var afterCheque = new XElement("left");
                var calc = order.GetMarketingActionCalcData();
                // Processing continues only when a calculation exists and its Status equals the
                // default value of its type; any other status returns the default result and
                // prints nothing.
                if (calc == null || calc.Status != default)
                    return default;
                // Both values are read once and reused by the discount section and the bonus
                // balance section.
                var spentPoints = order.GetSailPlayPointsCount();
                var discount = order.GetSailPlayDiscountPointsCount();
                // Each section has its own try block, so one failing section is logged and skipped
                // while the others still print. Elements a section added before it failed stay in
                // the tree.
                try
                {
                    // If TextBlocks is null, Any throws here and the whole text section is skipped
                    // via the catch below.
                    if (calc.Cart.TextBlocks.Any())
                    {
                        afterCheque.Add(new XElement("line"));
                        afterCheque.Add(new XElement(
                            "left",
                            CultureHelper.GetCultureString("string_more_about_order")));
                        // Each block is paired with its index so that a separator can be written
                        // between blocks but not after the last one.
                        calc.Cart.TextBlocks.Select((text, index) => new
                            {
                                text,
                                index,
                            })
                            .ToList()
                            .ForEach(item =>
                            {
                                var blockText = item.text.Value;
                                afterCheque.Add(new XElement(
                                    "left",
                                    blockText));
                                // With three blocks, the indices are 0, 1 and 2: a separator
                                // follows blocks 0 and 1, and for block 2 Count equals index + 1,
                                // so the lambda returns early.
                                if (calc.Cart.TextBlocks.Count == item.index + 1) return;
                                afterCheque.Add(new XElement("np"));
                            });
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }


                try
                {
                    // The query is lazy and is enumerated twice, by Any and then by ToList.
                    // PositionIsGift is therefore evaluated again on the second pass.
                    var gifts =
                        order.Items
                            .Where(item => item is IOrderProductItem)
                            .Where(item => order.PositionIsGift(item.Id))
                            .Select(item => item as IOrderProductItem);
                    if (gifts.Any())
                    {
                        afterCheque.Add(new XElement("line"));
                        afterCheque.Add(new XElement(
                            "left",
                            CultureHelper.GetCultureString("string_gifts")));
                        gifts.ToList()
                            .ForEach(item => { afterCheque.Add(new XElement("left", $" {item.Product.Name}")); });
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }

                try
                {
                    // The section is printed only when the combined amount is positive. For
                    // example, a discount of 50 and 100 spent points give a total line of
                    // "-150.00".
                    var allDiscount = discount + spentPoints;
                    if (allDiscount > Decimal.Zero)
                    {
                        afterCheque.Add(new XElement("line"));
                        // Spent points are printed as-is, while monetary discounts below are
                        // formatted with two decimals.
                        if (spentPoints > 0)
                        {
                            afterCheque.Add(new XElement(
                                "pair",
                                new XAttribute(
                                    "left",
                                    CultureHelper.GetCultureString("string_written_off_bonuses")),
                                new XAttribute("right", $"-{spentPoints}")));
                        }

                        if (discount > Decimal.Zero)
                        {
                            afterCheque.Add(new XElement(
                                "pair",
                                new XAttribute("left", CultureHelper.GetCultureString("string_stock_discount")),
                                new XAttribute("right", $"-{discount:0.00}")));
                            // Only positions whose price was actually lowered are listed. A
                            // position with Price 200 and NewPrice 170 prints as "-30.00".
                            calc.Cart
                                .Positions
                                .Where(item => item.Price - item.NewPrice > Decimal.Zero)
                                .ToList()
                                .ForEach(item =>
                                {
                                    var discountStock = item.Price - item.NewPrice;
                                    var productName = "";
                                    try
                                    {
                                        // The product list is fetched for every discounted
                                        // position, and the Sku is parsed as a Guid for each
                                        // candidate. A Sku that is not a Guid throws
                                        // FormatException. A missing product leaves product null,
                                        // so reading Name throws. Both exceptions are logged, and
                                        // the line is still printed with an empty name.
                                        var product = PluginContext.Operations
                                            .GetAllProducts()
                                            .FirstOrDefault(itemProduct =>
                                                itemProduct.Id == Guid.Parse(item.Product.Sku));
                                        productName = product.Name;
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error(ex, ex.Message);
                                    }

                                    afterCheque.Add(new XElement(
                                        "pair",
                                        new XAttribute("left", $" {productName}"),
                                        new XAttribute("right", $"-{discountStock:0.00}")));
                                });
                        }

                        // The total line is written after the per-position lines, under its own
                        // separator.
                        afterCheque.Add(new XElement("line"));
                        afterCheque.Add(new XElement(
                            "pair",
                            new XAttribute("left", CultureHelper.GetCultureString("string_total_discount")),
                            new XAttribute("right", $"-{allDiscount:0.00}")));
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }


                try
                {
                    // The balance section appears only when check-in data is stored on the order.
                    var checkinData = order.GetCheckinData();
                    if (checkinData != null)
                    {
                        afterCheque.Add(new XElement("line"));
                        afterCheque.Add(new XElement(
                            "pair",
                            new XAttribute("left", CultureHelper.GetCultureString("string_bonuses_before_surgery")),
                            new XAttribute("right", $"{checkinData.TotalPoints}")));
                        afterCheque.Add(new XElement(
                            "pair",
                            new XAttribute("left", CultureHelper.GetCultureString("string_accumulated_bonuses")),
                            new XAttribute("right", $"{calc.Cart.TotalPoints}")));
                        afterCheque.Add(new XElement(
                            "pair",
                            new XAttribute("left", CultureHelper.GetCultureString("string_written_off_bonuses")),
                            new XAttribute("right", $"{spentPoints}")));
                        afterCheque.Add(new XElement("line"));
                        // Balance after the sale is the balance before, minus the points spent,
                        // plus the points accrued by the cart. For example, 500 − 100 + 30 = 430.
                        var totalBonus = checkinData.TotalPoints - spentPoints + calc.Cart.TotalPoints;
                        afterCheque.Add(new XElement(
                            "pair",
                            new XAttribute("left", CultureHelper.GetCultureString("string_bonus_after_surgery")),
                            new XAttribute("right", $"{totalBonus}")));
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }


                // The whole tree is returned as a single document, even when every section was
                // skipped and only the empty root remains.
                return new BeforeDoCheckActionResult
                {
                    AfterCheque = new List<Document>(new[] {new Document {Markup = afterCheque}}),
                };
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return new BeforeDoCheckActionResult();
            }
        }

        /// <summary>
        /// Регистрация обработчика
        /// </summary>
        public static IDisposable Register()
        {
            // The result stays null unless registration succeeds, so callers must handle a null
            // return.
            IDisposable result = null;
            try
            {
                result = PluginContext.Operations.RegisterChequeTaskProcessor(new SailPlayChequeTaskProcessor());
                Log.Information(
                    "{ProcessorName} was registered.",
                    nameof(SailPlayChequeTaskProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                Log.Error(
                    ex,
                    "{ProcessorName} was not registered.",
                    nameof(SailPlayChequeTaskProcessor));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

            return result;
        }
    }
}
