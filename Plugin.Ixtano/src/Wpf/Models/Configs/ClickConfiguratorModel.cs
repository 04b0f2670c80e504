/*
 * Edits a ClickConfig and the shared IxtanoPluginConfig wait time in one window, then persists
 * both. The properties write straight into two config objects. Those objects are loaded through
 * their helpers by the IViewManager constructor, or taken from their Default instances by the
 * parameterless one. CanConfigSave gates saving on the raw text of the view's boxes. ConfigSave
 * asks for permission, then saves each config, replaces its cache entry and closes the view
 * session, in that order.
 */
using Clients.Click.Models;
using LazyCache;
using Plugin.Ixtano.App.Helpers.Config;
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.ValidationRules;
using Plugin.Ixtano.App.Wpf.Views.Configs;
using System;
using Resto.Front.Api.UI;

namespace Plugin.Ixtano.App.Wpf.Models.Configs
{
    internal class ClickConfiguratorModel : BaseModel
    {
        #region Fields

        /// <summary>
        /// Only the second constructor sets this; it is handed to the permission popup before
        /// anything is saved.
        /// </summary>
        private readonly IViewManager _viewManager;

        private readonly ClickConfig _clickConfig;

        private readonly IxtanoPluginConfig _ixtanoPluginConfig;

        #endregion Fields

        #region Public Properties

        public string Server
        {
            get { return _clickConfig.Server; }

            set
            {
                if (_clickConfig.Server != value)
                {
                    _clickConfig.Server = value;
                    OnPropertyChanged();
                }
            }
        }

        public int ServiceId
        {
            get { return _clickConfig.ServiceId; }

            set
            {
                if (_clickConfig.ServiceId != value)
                {
                    _clickConfig.ServiceId = value;
                    OnPropertyChanged();
                }
            }
        }

        public int MerchantId
        {
            get { return _clickConfig.MerchantId; }

            set
            {
                if (_clickConfig.MerchantId != value)
                {
                    _clickConfig.MerchantId = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SecretKey
        {
            get { return _clickConfig.SecretKey; }

            set
            {
                if (_clickConfig.SecretKey != value)
                {
                    _clickConfig.SecretKey = value;
                    OnPropertyChanged();
                }
            }
        }

        public int MerchantUserId
        {
            get { return _clickConfig.MerchantUserId; }

            set
            {
                if (_clickConfig.MerchantUserId != value)
                {
                    _clickConfig.MerchantUserId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stored in the plugin-wide config rather than ClickConfig, so saving here also rewrites
        /// IxtanoPluginConfig; WaitingForPaymentInMinutesValidationRule limits the typed value to 1
        /// through 60.
        /// </summary>
        public int WaitingForPaymentInMinutes
        {
            get { return _ixtanoPluginConfig.WaitingForPaymentInMinutes; }

            set
            {
                if (_ixtanoPluginConfig.WaitingForPaymentInMinutes != value)
                {
                    _ixtanoPluginConfig.WaitingForPaymentInMinutes = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Uses the Default instances instead of the stored configs and leaves _viewManager null;
        /// ClickConfiguratorViewModel builds its model through this constructor.
        /// </summary>
        public ClickConfiguratorModel()
        {
            _clickConfig = ClickConfig.Default;
            _ixtanoPluginConfig = IxtanoPluginConfig.Default;
        }

        /// <summary>
        /// Loads the stored configs; the properties then edit these loaded instances in place.
        /// </summary>
        public ClickConfiguratorModel(IViewManager viewManager)
        {
            _clickConfig = ClickConfigHelper.Load();
            _ixtanoPluginConfig = IxtanoPluginConfigHelper.Load();

            _viewManager = viewManager;
        }

        #endregion Constructors

        #region Handler

        public void ConfigSave()
        {
            // Nothing is saved unless the permission popup returns true.
            if (ViewModel.ShowCheckPermissionPopup(_viewManager))
            {
                RunLoadingOperation(() =>
                {
                    // Each config is saved, then its cache entry is removed and re-added with the
                    // edited object, expiring one minute from now. If a step throws, the steps
                    // after it in this lambda, including closing the view session, do not run.
                    ClickConfigHelper.Save(_clickConfig);
                    PluginContext.AppCache.Remove("ClickConfig");
                    PluginContext.AppCache.Add("ClickConfig", _clickConfig, DateTimeOffset.Now.AddMinutes(1));

                    IxtanoPluginConfigHelper.Save(_ixtanoPluginConfig);

                    PluginContext.AppCache.Remove("IxtanoPluginConfig");
                    PluginContext.AppCache.Add("IxtanoPluginConfig", _ixtanoPluginConfig, DateTimeOffset.Now.AddMinutes(1));

                    PluginContext.ViewSession.Close();
                });
            }
        }

        /// <summary>
        /// Checks the text in the view's boxes, not the bound properties. When ServiceId holds text
        /// that does not parse, such as "12a", the binding leaves the int property unchanged, so
        /// only the text shows the entry is invalid. Any exception gives false, such as a
        /// NullReferenceException when ViewModel.Window is not a ClickConfiguratorView.
        /// </summary>
        public bool CanConfigSave()
        {
            try
            {
                if (_clickConfig == null)
                {
                    return false;
                }

                if (_ixtanoPluginConfig == null)
                {
                    return false;
                }

                var view = ViewModel.Window as ClickConfiguratorView;

                // The first failing rule ends the check. ServiceId, MerchantId and MerchantUserId
                // only need to parse as integers, while the wait time must also fall in 1 to 60.
                if (new ServerAddressValidationRule().Validate(view.ServerTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new NotNullIntValidationRule().Validate(view.ServiceIdTextBox.Text, null).IsValid == false)
                {
                    return false;
                }
                if (new NotNullIntValidationRule().Validate(view.MerchantIdTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new NotNullStringValidationRule().Validate(view.SecretKeyTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new NotNullIntValidationRule().Validate(view.MerchantUserIdTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new WaitingForPaymentInMinutesValidationRule().Validate(view.WaitingForPaymentInMinutesTextBox.Text, null).IsValid == false)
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

        #endregion Handler
    }
}
