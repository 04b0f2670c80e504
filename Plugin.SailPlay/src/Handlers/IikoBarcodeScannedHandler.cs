/*
 * Forwards barcodes scanned during order editing to BarcodeScannedHelper, unless a plugin view is
 * currently open. The returned bool goes back to the OrderEditBarcodeScanned notification. It is
 * true when a view is open, the helper's result otherwise, and false after logging if anything
 * throws.
 */
using System;
using System.Reactive.Disposables;
using Plugin.SailPlay.App.Helpers;
using Serilog;

namespace Plugin.SailPlay.App.Handlers
{
	public sealed class IikoBarcodeScannedHandler : IDisposable
	{
		private readonly IDisposable subscription;

		internal IikoBarcodeScannedHandler()
		{
			var compositeDisposable = new CompositeDisposable();
			compositeDisposable.Add(PluginContext.Notifications.OrderEditBarcodeScanned
				.Subscribe(OnOrderEditBarcodeScanned));

			this.subscription = compositeDisposable;
		}

		public void Dispose()
		{
			this.subscription.Dispose();
			GC.SuppressFinalize(this);
		}

		private bool OnOrderEditBarcodeScanned((string barcodeValue, Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.IOperationService operationService, Resto.Front.Api.UI.IViewManager viewManager) arg)
		{
			try
			{
				// An open view counts as having taken the scan, so the helper is not called and
				// true is returned.
				if (PluginContext.ViewSession.CurrentView != null)
				{
					return true;
				}

				return BarcodeScannedHelper.OnBarcodeScanned(arg.barcodeValue, arg.order, arg.operationService, arg.viewManager);
			}
			catch (Exception e)
			{
				Log.Error(e, "Barcode scanned operation failed.");

				return false;
			}
		}
	}
}
