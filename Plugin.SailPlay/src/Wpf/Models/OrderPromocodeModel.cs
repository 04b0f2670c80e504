/*
 * Backs the promocode window of one order. A code can be typed, entered by keyboard or scanned,
 * then checked by PromocodeHelper and stored on the order. PromocodeActivate acts as a toggle:
 * when the code is inactive it checks the code and, if the status is Applied, stores it and marks
 * it active; when the code is active it marks it inactive. Every false assignment to
 * IsPromocodeActivated clears the order's promocode data. The Promocode setter and the _clear flag
 * link typing to activation, and the constructor restores a code already stored on the order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;


namespace Plugin.SailPlay.App.Wpf.Models
{
    internal class OrderPromocodeModel : BaseModel
    {
        private readonly IOperationService _operationService;
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;

        private string _promocode = string.Empty;
        private bool _isPromocodeActivated;
        /// <summary>
        /// Set when input containing a newline started activation; the next Promocode assignment
        /// consumes it.
        /// </summary>
        private bool _clear = false;
        private string _promocodeTitle;
        private PromocodeHelper.PromocodeStatus _promocodeStatus;

        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => _promocodeStatus;
            set
            {
                // Notifies on every assignment, even of the same value, so the view re-reads the
                // status after each check.
                _promocodeStatus = value;
                OnPropertyChanged("PromocodeStatus");
            }
        }

        public string PromocodeTitle
        {
            get => _promocodeTitle;
            set
            {
                _promocodeTitle = value;
                OnPropertyChanged("PromocodeTitle");
            }
        }

        public string Promocode
        {
            get => _promocode;
            set
            {
                // A newline in typed input (a trailing Enter) sets _clear and starts
                // activation; the next assignment then strips the old code out of the new text, so
                // fresh input replaces the previous code. Example: old "AB12", new "AB12XY"
                // leaves "XY".
                if (_clear)
                {
                    // Any assignment that follows a newline-triggered activation deactivates the
                    // code and clears it from the order before the new text is taken.
                    IsPromocodeActivated = false;
                    // When the previous code is empty, the new text is not stored at all.
                    if (_promocode?.Length > 0)
                    {
                        _promocode = (value ?? string.Empty).Replace(_promocode, string.Empty);
                    }

                    _clear = false;
                }
                else if ((value ?? string.Empty).Contains("\n"))
                {
                    // _promocode keeps its earlier value here, so the activation below uses the
                    // code stored before the newline-bearing text.
                    _clear = true;
                    PromocodeActivate();
                }
                else
                {
                    _promocode = value;
                }

                OnPropertyChanged("Promocode");
            }
        }

        public bool IsPromocodeActivated
        {
            get => _isPromocodeActivated;
            set
            {
                if (_isPromocodeActivated != value)
                {
                    _isPromocodeActivated = value;
                    OnPropertyChanged("IsPromocodeActivated");
                }

                // The order is looked up on every assignment, and each false assignment clears its
                // promocode data even when the flag was already false.
                var order = PluginContext.Operations.GetOrderById(_orderId);
                if (!_isPromocodeActivated)
                {
                    order.ClearPromocodeData(_operationService);
                }
            }
        }

        public OrderPromocodeModel()
        {

        }

        public OrderPromocodeModel(Guid orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            _operationService = operationService;
            _orderId = orderId;
            _viewManager = viewManager;
            _onError = onError;

            PromocodeTitle = CultureHelper.GetCultureString("string_promocode");

            var order = PluginContext.Operations.GetOrderById(orderId);
            Promocode = order.GetPromocodeData();

            // A non-blank stored code counts as already active; assigning true does not write to
            // the order.
            IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
            
            // A restored code has its status rechecked without a phone; otherwise the status stays
            // Default.
            PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode, null) : PromocodeHelper.PromocodeStatus.Default;
        }

        public void ShowPromocodeKeyboard()
        {
            try
            {
                // Keyboard input is limited to 12 characters and goes through the Promocode
                // setter, so a trailing newline in the result starts activation.
                Promocode = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_promo_code"), Promocode, 12);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void PromocodeActivate()
        {
            RunLoadingOperation(() =>
            {
                var order = PluginContext.Operations.GetOrderById(_orderId);
                if (!IsPromocodeActivated)
                {
                    // The phone from the order's check-in data is passed to the check; a blank
                    // phone is sent as null.
                    var phone = order.GetCheckinData()?.UserPhone;
                    phone = string.IsNullOrWhiteSpace(phone) ? null : phone;
                    
                    SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));
                    
                    PromocodeStatus = PromocodeHelper.CheckPromocode(Promocode, phone);
                    
                    // Only an Applied status stores the code and flips it to active. Any other
                    // status returns with the code still inactive and the failing status shown.
                    if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Applied)
                    {
                        SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));
                        order.SetPromocodeData(Promocode, _operationService);
                        PromocodeTitle = CultureHelper.GetCultureString("string_promocode_applied");
                    }
                    else
                    {
                        return;
                    }
                }

                // Reached after a successful apply, which gives true, or when the code was already
                // active, which gives false and also clears the order's data.
                IsPromocodeActivated = !IsPromocodeActivated;
            });
        }

        public void ClearingInput()
        {
            // Because this passes through the setter, a pending _clear also deactivates the code
            // here.
            Promocode = string.Empty;
        }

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

        public void ToOrder()
        {
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }

        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // The trailing newline is dropped, so the setter stores the code and only the
                    // call below activates it.
                    Promocode = value.Replace("\n", string.Empty);
                    PromocodeActivate();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An attempt to process the scanned value failed with an error: {ErrorMessage}", ex.Message);
                }
            });
        }

        public void RemovePromocode()
        {
            // Deactivating first clears the order's data and resets the status before the text is
            // emptied.
            if (IsPromocodeActivated)
            {
                IsPromocodeActivated = false;
                PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;
            }

            Promocode = string.Empty;
        }
    }
}
