/*
 * Registers a payment system with the front's operation service under the SailPlay discount key
 * and name. Its only active check is in CollectData, which rejects payments that carry blank
 * custom data. Register creates the instance and hands back the registration disposable, or null
 * if registration throws. The other callbacks either have empty bodies or return fixed answers:
 * preliminary editing is refused, and silent payment is always reported as possible.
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
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using System;

namespace Plugin.SailPlay.App.Processors.SailPlay
{
    [UsedImplicitly]
    public sealed class SailPlayDiscountPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        public string PaymentSystemKey => Consts.SailPlayDiscountSystemKey;

        public string PaymentSystemName => Consts.SailPlayDiscountSystemName;

        /// <summary>
        /// Returning null gives this MarshalByRefObject an infinite remoting lifetime, so its lease
        /// does not expire while it stays registered.
        /// </summary>
        public override object InitializeLifetimeService() => null!;

        /// <summary>
        /// Both catch branches log and fall through, leaving result null. The null-forgiving return
        /// then hands null to the caller, and Main.Run pushes that value onto its subscription
        /// stack unchanged.
        /// </summary>
        public static IDisposable Register()
        {
            IDisposable? result = null;

            try
            {
                result = PluginContext.Operations.RegisterPaymentSystem(new SailPlayDiscountPaymentProcessor(), false);

Serilog.Log.Information("{ProcessorName} was registered.", nameof(SailPlayDiscountPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                // A license restriction is logged with the processor name, separately from other
                // failures.
                Serilog.Log.Error(ex, "{ProcessorName} was not registered.", nameof(SailPlayDiscountPaymentProcessor));
            }
            catch (Exception ex)
            {
                // Other exceptions use their own message as the log template.
                Serilog.Log.Error(ex, ex.Message);
            }

            return result!;
        }

        /// <summary>
        /// Blank custom data (null, empty or whitespace only) aborts the payment with a localized
        /// message.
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
                // Reached only for exceptions other than PaymentActionFailedException, which the
                // clause above rethrows; these are logged and CollectData returns normally.
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {

        }

        /// <summary>
        /// Returns false without inspecting any of its arguments.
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
        /// Answers true for any sum, order or context, without reading them.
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
