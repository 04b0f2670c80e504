/*
 * Exposes ClickConfiguratorModel to the view: each property forwards to the model, and the
 * commands call its save and close logic. Getters tolerate a missing model and return defaults,
 * but setters and command properties use Model directly.
 */
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models.Configs;
using System.Windows;

namespace Plugin.Ixtano.App.Wpf.ViewModels.Configs
{
    internal class ClickConfiguratorViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Hides the base property with a typed one; "as" gives null when base.Model holds a
        /// different model type.
        /// </summary>
        public new ClickConfiguratorModel Model => base.Model as ClickConfiguratorModel;

        public string Server
        {
            get { return Model?.Server; }
            set { Model.Server = value; }
        }

        public int ServiceId
        {
            get { return Model?.ServiceId ?? default; }
            set { Model.ServiceId = value; }
        }

        public int MerchantId
        {
            get { return Model?.MerchantId ?? default; }
            set { Model.MerchantId = value; }
        }

        public string SecretKey
        {
            get { return Model?.SecretKey; }
            set { Model.SecretKey = value; }
        }

        public int MerchantUserId
        {
            get { return Model?.MerchantUserId ?? default; }
            set { Model.MerchantUserId = value; }
        }

        public int WaitingForPaymentInMinutes
        {
            // With no model, this returns the plugin's default wait time instead of zero.
            get { return Model?.WaitingForPaymentInMinutes ?? IxtanoPluginConfig.Default.WaitingForPaymentInMinutes; }
            set { Model.WaitingForPaymentInMinutes = value; }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Builds a new command on every read, bound to the current model's ConfigSave and
        /// CanConfigSave, so reading it with no model throws.
        /// </summary>
        public RelayCommand ApplyCommand => new RelayCommand(Model.ConfigSave, Model.CanConfigSave);

        public RelayCommand CloseCommand => new RelayCommand(Window.Close);

        #endregion Commands

        #region Constructors

        public ClickConfiguratorViewModel()
        {
            base.Model = new ClickConfiguratorModel();
        }

        #endregion Constructors
    }
}
