/*
 * Forwards a server address, cash register id and password, the payment wait time and an access
 * status to PayMeConfiguratorModel, and exposes commands to check access, save and close. When no
 * model is set, getters return null, the plugin's default wait time or AccessStatus.None. Setters
 * and commands need a model.
 */
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Enums;
using Plugin.Ixtano.App.Wpf.Models.Configs;
using System.Windows;

namespace Plugin.Ixtano.App.Wpf.ViewModels.Configs
{
    internal sealed class PayMeConfiguratorViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Typed view of base.Model; null when the base holds a different model type.
        /// </summary>
        public new PayMeConfiguratorModel Model => base.Model as PayMeConfiguratorModel;

        public string Server
        {
            get { return Model?.Server; }
            set { Model.Server = value; }
        }

        public string CashRegisterId
        {
            get { return Model?.CashRegisterId; }
            set { Model.CashRegisterId = value; }
        }

        public string CashRegisterPassword
        {
            get { return Model?.CashRegisterPassword; }
            set { Model.CashRegisterPassword = value; }
        }

        public int WaitingForPaymentInMinutes
        {
            get { return Model?.WaitingForPaymentInMinutes ?? IxtanoPluginConfig.Default.WaitingForPaymentInMinutes; }
            set { Model.WaitingForPaymentInMinutes = value; }
        }

        public AccessStatus Access
        {
            get { return Model?.Access ?? AccessStatus.None; }
            set { Model.Access = value; }
        }

        /// <summary>
        /// Each read builds a new command bound to the current model's methods, so reading it with
        /// no model throws.
        /// </summary>
        public RelayCommand CheckAccessCommand => new RelayCommand(Model.CheckAccess, Model.CanCheckAccess);

        public RelayCommand ApplyCommand => new RelayCommand(Model.ConfigSave, Model.CanConfigSave);

        public RelayCommand CloseCommand => new RelayCommand(Window.Close);

        #endregion Properties

        #region Constructors

        public PayMeConfiguratorViewModel()
        {
            base.Model = new PayMeConfiguratorModel();
        }

        #endregion Constructors
    }
}
