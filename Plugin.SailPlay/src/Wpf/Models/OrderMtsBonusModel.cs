/*
 * Handles an MTS bonus link scanned for one order. A scanned value is validated and applied to the
 * order through BarcodeScannedHelper, and on success the window closes back to the order.
 * GoToBackPopUp swaps the view for the action selector of the same order.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Windows;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{

    public class OrderMtsBonusModel : BaseModel
    {
        private readonly IOperationService _operationService;
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Leaves the order id at its default value and every service null.
        /// </summary>
        public OrderMtsBonusModel()
        {
        }

        public OrderMtsBonusModel(Guid orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            _operationService = operationService;
            _orderId = orderId;
            _viewManager = viewManager;
            _onError = onError;
        }

        /// <summary>
        /// Opens the action selector with the same order, view manager, error callback and
        /// operation service this model was built with.
        /// </summary>
        public void GoToBackPopUp()
        {
            try
            {
                PluginContext.ViewSession.ShowView(() =>
                    ActionSelectorView.Generator(_orderId, _viewManager, _onError, _operationService));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var validation = new BonusLinkValidator().Validate(value);
                    
                    // An invalid link is ignored without a message, and the window stays open for
                    // another scan.
                    if (validation.IsValid)
                    {
                        var isSuccess = BarcodeScannedHelper.OnBonusLinkScanned(
                            link: value,
                            order: PluginContext.Operations.GetOrderById(_orderId),
                            operationService: _operationService,
                            viewManager: null);
                        
                        // When applying fails without throwing, the window stays open.
                        if (isSuccess)
                        {
                            ToOrder();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The failure message is shown and the thread sleeps for three seconds inside
                    // the loading operation, so the message stays visible that long before the
                    // operation returns.
                    SetLoadingMessage(CultureHelper.GetCultureString("string_application_attempt_failed"));
                    Log.Error(ex, "An attempt to apply the MTS promotion ended with an error: {ErrorMessage}", ex.Message);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                }
            });
        }

        public void ToOrder()
        {
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }
    }
}
