/*
 * Subscribes to the cafe session opening and closing notifications. On opening, it runs a set of
 * start-of-shift lookups whose outcomes go only to the log: the plugin credentials, the payment
 * types returned by GetSailPlayPaymentType and GetSailPlayDiscountPaymentType, and the full
 * payment type list. Each lookup sits in its own try block, so one failure is logged and the
 * remaining lookups still run. The receipt printer and view manager passed with each notification
 * are not used. Both subscriptions live in one CompositeDisposable that Dispose releases.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Plugin.SailPlay.App.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Handlers
{
	public sealed class CafeSessionEventsHandler : IDisposable
	{
		/// <summary>
		/// Holds both notification subscriptions, so disposing it unsubscribes from opening and
		/// closing together.
		/// </summary>
		private readonly CompositeDisposable _disposable;

		public CafeSessionEventsHandler()
		{
			_disposable = new CompositeDisposable
			{
				PluginContext.Notifications.CafeSessionClosing.Subscribe(OnCafeSessionClosing),

				PluginContext.Notifications.CafeSessionOpening.Subscribe(OnCafeSessionOpening)
			};
		}

		public void Dispose()
		{
			_disposable?.Dispose();
		}

		/// <summary>
		/// Outer guard for the opening notification: any exception is logged with its message and
		/// not rethrown to the notification source.
		/// </summary>
		private void OnCafeSessionOpening((IReceiptPrinter receiptPrinter, IViewManager viewManager) args)
		{
			try
			{
				OnCafeSessionOpening();
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while processing the shift open event: {ErrorMessage}", e.Message);
			}
		}

		private void OnCafeSessionOpening()
		{
			Log.Information("Cafe Session Opening.");

			try
			{
				// A null credentials object is only logged as an error; nothing here stops the
				// remaining lookups.
				ICredentials account = PluginContext.Credentials;

				if (account == null)
				{
					Log.Error("Failed to get plugin account by pincode.");
				}
				else
				{
					Log.Information("Managed to get plugin account by pincode.");
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "Failed to get plugin account by pincode.");
			}

			try
			{
				IPaymentType sailPlayPaymentType = PluginContext.Operations.GetSailPlayPaymentType();

				if (sailPlayPaymentType == null)
				{
					Log.Error("Failed to get SailPlay bonus payment type.");
				}
				else
				{
					Log.Information("Managed to get the SailPlay bonus payment type.");
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "Failed to get SailPlay bonus payment type.");
			}

			try
			{
				IPaymentType sailPlayDiscountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();

				if (sailPlayDiscountPaymentType == null)
				{
					Log.Error("Failed to get discount payment type SailPlay.");
				}
				else
				{
					Log.Information("I managed to get the SailPlay discount payment type.");
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "Failed to get discount payment type SailPlay.");
			}

			try
			{
				// Projects each payment type to its name and three flags, so the structured log
				// records a compact list instead of whole objects.
				var paymentTypes = PluginContext.Operations.GetPaymentTypes().Select(item => new { item.Name, item.IsCombinable, item.IsEnabled, item.IsHidden });

				Log.Information("Payment types: {PaymentTypes}", paymentTypes);
			}
			catch (Exception e)
			{
				Log.Error(e, "Failed to get payment types.");
			}
		}

		/// <summary>
		/// Outer guard for the closing notification: any exception is logged with its message and
		/// not rethrown.
		/// </summary>
		private void OnCafeSessionClosing((IReceiptPrinter receiptPrinter, IViewManager viewManager) args)
		{
			try
			{
				OnCafeSessionClosing();
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while handling the shift close event: {ErrorMessage}", e.Message);
			}
		}

		/// <summary>
		/// Closing only writes a log line; no other work is done at shift close.
		/// </summary>
		private void OnCafeSessionClosing()
		{
			Log.Information("Cafe Session Closing.");
		}
	}
}
