/*
 * Checks the order-level rules the Ixtano payment code builds on. Order items are turned into
 * receipt items and fiscal request items with data from the Ixtano menu. A product missing from
 * that menu blocks fiscalisation. External data is written on an order, read back, and retried
 * while the order is open in the editor. Each test starts a fresh terminal through
 * IxtanoStand.Start.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Ixtano;
using Plugin.Ixtano.App.Extensions.Click;
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Extensions.PayMe;
using Plugin.Ixtano.App.Models;
using Xunit;

namespace Enterprise.Tests.PluginIxtano
{
    /// <summary>The rules the jobs rest on: fiscal data built from an order, and the order's external data.</summary>
    public class RuleTests
    {
        [Fact]
        public void Order_items_become_receipt_and_fiscal_items_from_the_ixtano_menu()
        {
            var t = IxtanoStand.Start();
            var product = IxtanoStand.Product(t);
            var order = t.AddProduct(t.CreateOrder().Id, product.Number, 1.5m);
            // Amounts are in hundredths: 1.5 units at a price of 10 give 10 * 150 = 1500, the line
            // total rather than the unit price.
            var sum = (int)(product.Price * 150);
            var vat = (int)product.TaxPercent;

            var receiptItem = order.ToDetail().Items.Single();
            // For an amount of 1.5 the expected count is 2, and VatPercent is the tax percent cut
            // to an integer.
            Assert.Equal((sum, 2, vat), (receiptItem.Price, receiptItem.Count, receiptItem.VatPercent));
            Assert.Equal(PluginContext.MenuItemsClient.GetProduct(product.Id).Ikpu, receiptItem.Code);

            var request = order.ToFiscalRequest("p1");
            var fiscalItem = request.Items.Single();
            Assert.Equal(sum, request.Cash);
            // Fiscal VAT uses integer division: a sum of 1500 at 12 % gives 1500 * 12 / 100 = 180,
            // and any fraction is dropped.
            Assert.Equal(((ulong)sum, 2UL, vat, (ulong)(sum * vat / 100)), (fiscalItem.Price, fiscalItem.Amount, fiscalItem.VatPercent, fiscalItem.Vat));
            Assert.Equal("301234567", fiscalItem.CommissionInfo.Tin);
        }

        [Fact]
        public void Product_missing_from_the_menu_cannot_be_fiscalised()
        {
            var t = IxtanoStand.Start();
            var product = IxtanoStand.Product(t, inMenu: false);
            var order = t.AddProduct(t.CreateOrder().Id, product.Number);

            // Both checks fail, and a message naming the product is shown, since the product has
            // no Ixtano menu entry.
            Assert.False(order.CanPayMeFiscalize());
            Assert.False(order.CanClickFiscalize());
            Assert.Contains(t.Messages, m => m.Text == "Не удалось найти данные по товару " + product.Name);
        }

        [Fact]
        public void External_data_is_kept_in_a_data_envelope_and_a_missing_key_reads_as_null()
        {
            var t = IxtanoStand.Start();
            var order = t.CreateOrder();

            order.SetExternalData("k", new ClickPaymentCustomData { Phone = "1" }, t.Operations);

            // The value is wrapped under a "data" key with snake_case names, and the unset
            // payment_id is written as null.
            Assert.Equal("{\"data\":{\"phone\":\"1\",\"payment_id\":null}}", t.Operations.TryGetOrderExternalDataByKey(order, "k"));
            Assert.Null(order.GetExternalData<ClickPaymentCustomData>("missing"));
        }

        [Fact]
        public void External_data_is_retried_while_the_order_is_open_in_the_editor()
        {
            var t = IxtanoStand.Start();
            var order = t.CreateOrder();
            t.OpenOrder(order.Id);
            // Closes the editor after about a second on another thread, while TrySetExternalData
            // below keeps retrying.
            Task.Run(() => { Thread.Sleep(1000); t.CloseOrderEditor(); });

            order.TrySetExternalData("k", new ClickPaymentCustomData { Phone = "1" }, t.Operations);

            Assert.Equal("1", order.GetExternalData<ClickPaymentCustomData>("k").Phone);
        }
    }
}
