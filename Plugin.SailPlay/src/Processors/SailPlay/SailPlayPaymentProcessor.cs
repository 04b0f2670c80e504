/*
 * Registers the SailPlay payment system under its own key and name, and otherwise behaves like the
 * discount processor. Register returns the registration disposable, or null when it throws.
 * CollectData refuses a payment whose custom data is blank with a localized error, and the
 * remaining callbacks either do nothing or return fixed values. Main.Run registers this processor
 * before the discount one.
 */
using Plugin.SailPlay;
using Plugin.SailPlay.App.DependencyInjection.Controllers;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using PluginContext = Plugin.SailPlay.PluginContext;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using Resto.Front.Api.Exceptions;

namespace Plugin.SailPlay.App.Processors.SailPlay
{
    [UsedImplicitly]
    public sealed class SailPlayPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        /// <summary>
        /// Comes from Consts.SailPlaySystemKey, while the discount processor uses
        /// Consts.SailPlayDiscountSystemKey.
        /// </summary>
        public string PaymentSystemKey => Consts.SailPlaySystemKey;

        public string PaymentSystemName => Consts.SailPlaySystemName;

        /// <summary>
        /// A null lifetime service means the remoting lease never expires for this object.
        /// </summary>
        public override object InitializeLifetimeService() => null!;

        /// <summary>
        /// Wraps registration so that exceptions do not reach Main.Run: each exception is logged,
        /// and null is returned instead of a disposable.
        /// </summary>
        public static IDisposable Register()
        {
            IDisposable? result = null;

            try
            {
                result = PluginContext.Operations.RegisterPaymentSystem(new SailPlayPaymentProcessor(), false);
                Serilog.Log.Information("{ProcessorName} was registered.", nameof(SailPlayPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                // LicenseRestrictionException gets its own message naming the processor. It is
                // caught before the general clause because that clause would otherwise absorb it
                // too.
                Serilog.Log.Error(ex, "{ProcessorName} was not registered.", nameof(SailPlayPaymentProcessor));
            }
            catch (Exception ex)
            {
                // The exception's message doubles as the Serilog template, so any braces in it are
                // read as placeholders.
                Serilog.Log.Error(ex, ex.Message);
            }

            return result!;
        }

        /// <summary>
        /// The only check is that GetCustomData returns non-blank text: a null or "  " value
        /// throws, while "123" passes.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                var code = context.GetCustomData();

                if (string.IsNullOrWhiteSpace(code))
                    throw new PaymentActionFailedException(CultureHelper.GetCultureString("string_payment_type_is_not_available_for_manual_input"));
            }
            catch (PaymentActionFailedException) { throw; }
            catch (Exception ex)
            {
                // Any other failure, such as one raised by GetCustomData itself, is only logged,
                // so CollectData then ends without an error.
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {

        }

        /// <summary>
        /// Refuses preliminary editing by returning false unconditionally.
        /// </summary>
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context) => false;

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer,
            IPaymentDataContext context)
        {
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {

        }

        /// <summary>
        /// True regardless of the sum, so even a zero or negative sum is reported as payable
        /// silently.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context) => true;

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale? pointOfSale, IUser cashier, IReceiptPrinter printer,
            IPaymentDataContext context)
        {
        }

       
    }
}
