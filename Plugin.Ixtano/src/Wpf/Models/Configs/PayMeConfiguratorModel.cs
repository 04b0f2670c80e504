/*
 * Backs the PayMe settings window. Its properties read and write a PayMe configuration and a
 * plugin configuration directly, and any edit resets Access to None. CheckAccess tests the entered
 * credentials by creating and then cancelling a receipt, and sets Access to Success or Fail.
 * CanCheckAccess re-validates the window's text boxes with validation rules. CanConfigSave also
 * requires a successful check, so settings can be saved only after an access check on the current
 * values. ConfigSave asks for permission, writes both configurations, refreshes their cache
 * entries and closes the view session.
 */
using Clients.PayMe.Clients;
using Clients.PayMe.Models;
using LazyCache;
using Plugin.Ixtano.App.Helpers.Config;
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Enums;
using Plugin.Ixtano.App.Wpf.ValidationRules;
using Plugin.Ixtano.App.Wpf.Views.Configs;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Windows;

namespace Plugin.Ixtano.App.Wpf.Models.Configs
{
    internal sealed class PayMeConfiguratorModel : BaseModel
    {
        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        private readonly IViewManager _viewManager;
        private readonly PayMeConfig _payMeConfig;
        private readonly IxtanoPluginConfig _ixtanoPluginConfig;

        public string Server { 
            get { return _payMeConfig.Server; } 
            set { 
                if (_payMeConfig.Server != value)
                {
                    _payMeConfig.Server = value;
                    // Any change to the connection data invalidates an earlier check, so
                    // CanConfigSave returns false until CheckAccess succeeds again.
                    Access = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        public string CashRegisterId { 
            get { return _payMeConfig.CashRegisterId; } 
            set
            {
                if (_payMeConfig.CashRegisterId != value)
                {
                    _payMeConfig.CashRegisterId = value;
                    Access = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }
        public string CashRegisterPassword { 
            get { return _payMeConfig.CashRegisterPassword; } 
            set
            {
                if (_payMeConfig.CashRegisterPassword != value)
                {
                    _payMeConfig.CashRegisterPassword = value;
                    Access = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        public int WaitingForPaymentInMinutes
        {
            get {  return _ixtanoPluginConfig.WaitingForPaymentInMinutes; }
            set
            {
                if (_ixtanoPluginConfig.WaitingForPaymentInMinutes != value)
                {
                    _ixtanoPluginConfig.WaitingForPaymentInMinutes = value;
                    Access = AccessStatus.None;
                    OnPropertyChanged();
                }
            } 
        }

        private AccessStatus _access;
        public AccessStatus Access 
        {
            get { return _access;  }
            set
            {
                if (_access != value)
                {
                    _access = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds the model from the default configurations, without loading saved ones or taking a
        /// view manager.
        /// </summary>
        public PayMeConfiguratorModel() {
            _payMeConfig = PayMeConfig.Default;
            _ixtanoPluginConfig = IxtanoPluginConfig.Default;
            Access = AccessStatus.None;
        }
        public PayMeConfiguratorModel(IViewManager viewManager)
        {
            // Loads the saved configurations. Edits change these objects in place until ConfigSave
            // writes them.
            _payMeConfig = PayMeConfigHelper.Load();
            _ixtanoPluginConfig = IxtanoPluginConfigHelper.Load();

            _viewManager = viewManager;
            Access = AccessStatus.None;
        }

        /// <summary>
        /// Runs inside RunLoadingOperation, so the 15-second default limit applies. A slower check
        /// clears the loading state before Access is set.
        /// </summary>
        public void CheckAccess()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // A fresh GUID gives each check its own external operation id.
                    var externalOperationId = Guid.NewGuid().ToString();
                    var receiptClient = new ReceiptClient(_payMeConfig, Log.Logger, PluginContext.AppCache);
                    var createResponse = receiptClient.CreateReceipt(externalOperationId, 100, null);

                    // The test receipt is cancelled right away. Access depends only on whether the
                    // cancel response carries an error.
                    var cancelResponse = receiptClient.CancelReceipt(createResponse.Data.Result.Receipt.Id);

                    if (cancelResponse.Data.Error == null)
                    {
                        Access = AccessStatus.Success;
                    }
                    else
                    {
                        Access = AccessStatus.Fail;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a null anywhere in the create response chain, marks
                    // access as failed.
                    Log.Error(ex, ex.Message);
                    Access = AccessStatus.Fail;
                }
            });
        }

        public bool CanCheckAccess()
        {
            try
            {
                if (_payMeConfig == null) return false;
                if (_ixtanoPluginConfig == null) return false;

                // A missing ViewModel throws here, and the catch turns that into false. A view
                // model not attached to a PayMeConfiguratorView also gives false.
                var window = ViewModel.Window as PayMeConfiguratorView;
                if (window != null)
                {
                    var serverTextBox = window.ServerTextBox;
                    var serverValidationRule = new ServerAddressValidationRule();
                    // Checks the text currently in each box, not the stored configuration values.
                    var serverValidationResult = serverValidationRule.Validate(serverTextBox.Text, null);

                    if (!serverValidationResult.IsValid)
                    {
                        return false;
                    }

                    var cashRegisterIdTextBox = window.CashRegisterIdTextBox;
                    var notNullStringValidationRule = new NotNullStringValidationRule();
                    var cashRegisterIdValidationResult = notNullStringValidationRule.Validate(cashRegisterIdTextBox.Text, null);
                    if (!cashRegisterIdValidationResult.IsValid)
                    {
                        return false;
                    }

                    var cashRegisterPasswordTextBox = window.CashRegisterPasswordTextBox;
                    var cashRegisterPasswordValidationResult = notNullStringValidationRule.Validate(cashRegisterPasswordTextBox.Text, null);
                    if (!cashRegisterPasswordValidationResult.IsValid)
                    {
                        return false;
                    }

                    var waitingForPaymentInMinutesTextBox = window.WaitingForPaymentInMinutesTextBox;
                    var waitingForPaymentInMinutesValidationRule = new WaitingForPaymentInMinutesValidationRule();
                    var waitingForPaymentInMinutesValidationResult = waitingForPaymentInMinutesValidationRule.Validate(waitingForPaymentInMinutesTextBox.Text, null);
                    if (!waitingForPaymentInMinutesValidationResult.IsValid)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void ConfigSave()
        {
            // Nothing is saved unless the permission popup returns true.
            if (ViewModel.ShowCheckPermissionPopup(_viewManager))
            {
                RunLoadingOperation(() =>
                {
                    ////PayMeConfigHelper
                    PayMeConfigHelper.Save(_payMeConfig);
                    // Removing first drops any earlier entry under the key. The new entry expires
                    // one minute after saving.
                    PluginContext.AppCache.Remove("PayMeConfig");
                    PluginContext.AppCache.Add("PayMeConfig", _payMeConfig, DateTimeOffset.Now.AddMinutes(1));

                    ////IxtanoPluginConfigHelper
                    IxtanoPluginConfigHelper.Save(_ixtanoPluginConfig);
                    PluginContext.AppCache.Remove("IxtanoPluginConfig");
                    PluginContext.AppCache.Add("IxtanoPluginConfig", _ixtanoPluginConfig, DateTimeOffset.Now.AddMinutes(1));


                    // Closing the view session is the last step of the background operation.
                    PluginContext.ViewSession.Close();
                });
            }
        }

        public bool CanConfigSave()
        {
            // Save needs every field check that enables the access check to pass as well.
            if (!CanCheckAccess()) return false;

            // Requires a check that succeeded after the last edit.
            if (Access != AccessStatus.Success) return false;
            
            return true;
        }
    }
}
