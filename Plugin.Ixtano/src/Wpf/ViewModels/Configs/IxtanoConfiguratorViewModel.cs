/*
 * Binds the Ixtano configurator view to IxtanoConfiguratorModel. The five text properties and two
 * access statuses forward to the model, and three commands run the access check, the save and the
 * window close. When no model is set, getters return null or AccessStatus.None, while setters need
 * a model.
 */
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Enums;
using Plugin.Ixtano.App.Wpf.Models.Configs;
using System.Windows;

namespace Plugin.Ixtano.App.Wpf.ViewModels.Configs
{
    internal sealed class IxtanoConfiguratorViewModel : BaseViewModel
    {
        #region Properties

        public new IxtanoConfiguratorModel Model => base.Model as IxtanoConfiguratorModel;

        public string MenuUrl
        {
            get { return Model?.MenuUrl; }
            set { Model.MenuUrl = value; }
        }

        public string MenuToken
        {
            get { return Model?.MenuToken; }
            set { Model.MenuToken = value; }
        }

        public string OrganizationUrl
        {
            get { return Model?.OrganizationUrl; }
            set { Model.OrganizationUrl = value; }
        }

        public string OrganizationToken
        {
            get { return Model?.OrganizationToken; }
            set { Model.OrganizationToken = value; }
        }

        public string TerminalId
        {
            get { return Model?.TerminalId; }
            set { Model.TerminalId = value; }
        }

        public AccessStatus AccessMenuItems
        {
            get { return Model?.AccessMenuItems ?? AccessStatus.None; }
            set { Model.AccessMenuItems = value; }
        }

        public AccessStatus AccessOrganization
        {
            get { return Model?.AccessOrganization ?? AccessStatus.None; }
            set { Model.AccessOrganization = value; }
        }

        /// <summary>
        /// CanCheckAccess enables the check command; saving through ApplyCommand also needs both
        /// access statuses at Success.
        /// </summary>
        public RelayCommand CheckAccessCommand => new RelayCommand(Model.CheckAccess, Model.CanCheckAccess);

        public RelayCommand ApplyCommand => new RelayCommand(Model.ConfigSave, Model.CanConfigSave);

        public RelayCommand CloseCommand => new RelayCommand(Window.Close);

        #endregion Properties

        #region Constructors

        public IxtanoConfiguratorViewModel()
        {
            // Installs a model built from IxtanoConfig.Default, with the loading state on and no
            // view manager.
            base.Model = new IxtanoConfiguratorModel();
        }

        #endregion Constructors
    }
}
