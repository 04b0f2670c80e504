/*
 * Payment type for the front API that only records the callbacks it receives. Every callback
 * writes "Call" plus its own name to the injected logger, and the two boolean hooks answer false.
 * No money is charged or returned, and no argument is read. The logging shows which callbacks the
 * front invokes and in what order.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.Test.App.Models
{
	public class TestPaymentProcessor : IPaymentProcessor
	{
		/// <summary>
		/// The injected logger is the only state, and every callback shares it.
		/// </summary>
		private readonly ILogger _logger;

		/// <summary>
		/// A fixed identifier and a display name, the same for every instance.
		/// </summary>
		public string PaymentSystemKey => "TESTP";

		public string PaymentSystemName => "TestPaymentType";

		public TestPaymentProcessor(ILogger logger)
		{
			_logger = logger;
		}

		/// <summary>
		/// Returns false for every sum, order and payment type without reading the arguments.
		/// MethodName goes into the log as a structured property, so sinks can filter on it.
		/// </summary>
		public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(CanPaySilently));
			return false;
		}

		/// <summary>
		/// Only logs, and puts nothing into the payment data context.
		/// </summary>
		public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(CollectData));
		}

		/// <summary>
		/// Like the other void callbacks, it logs and returns normally; the transaction id and the
		/// other arguments are ignored.
		/// </summary>
		public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer,
    IViewManager viewManager, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(EmergencyCancelPayment));
		}

		public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(EmergencyCancelPaymentSilently));
		}

		public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operations, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(OnPaymentAdded));
		}

		/// <summary>
		/// Returns false whatever the order or payment item is; the operation service and the view
		/// manager are not used.
		/// </summary>
		public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(OnPreliminaryPaymentEditing));
			return false;
		}

		/// <summary>
		/// Logs and returns without charging anything. The sum and the payment item are not read.
		/// </summary>
		public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer,
    IViewManager viewManager, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(Pay));
		}

		/// <summary>
		/// This is the silent counterpart of Pay and also only logs. CanPaySilently answers false
		/// every time.
		/// </summary>
		public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(PaySilently));
		}

		/// <summary>
		/// Refunds nothing and touches neither the printer nor the view manager.
		/// </summary>
		public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer,
    IViewManager viewManager, IPaymentDataContext context)
		{
			_logger.Information("Call {MethodName}", nameof(ReturnPayment));
		}

		/// <summary>
		/// This is the one callback without a transaction id or data context. Like the others, it
		/// only logs.
		/// </summary>
		public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
		{
			_logger.Information("Call {MethodName}", nameof(ReturnPaymentWithoutOrder));
		}
	}
}
