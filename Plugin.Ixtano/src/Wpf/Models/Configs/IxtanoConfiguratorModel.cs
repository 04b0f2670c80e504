/*
 * Edits the Ixtano menu and organization connection settings and allows saving only after both
 * endpoints have answered with the current values. Each property setter writes into the loaded
 * IxtanoConfig and resets the matching AccessStatus to None. CheckAccess builds a MenuItemsClient
 * and an OrganizationClient from that same config and sets each status to Success or Fail.
 * CanConfigSave needs valid text in every box plus two successes. ConfigSave asks for permission,
 * saves, replaces the cached config and closes the view session.
 */
using Clients.Ixtano.Clients;
using Clients.Ixtano.Models;
using LazyCache;
using Plugin.Ixtano.App.Extensions;
using Plugin.Ixtano.App.Helpers.Config;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Enums;
using Plugin.Ixtano.App.Wpf.ValidationRules;
using Plugin.Ixtano.App.Wpf.Views.Configs;
using Serilog;
using System;
using System.Linq;
using Resto.Front.Api.UI;

namespace Plugin.Ixtano.App.Wpf.Models.Configs
{
    internal class IxtanoConfiguratorModel : BaseModel
    {
        #region Fields

        private readonly IViewManager _viewManager;

        private readonly IxtanoConfig _ixtanoConfig;

        /// <summary>
        /// Result of the last menu check; the MenuToken and MenuUrl setters reset it to None.
        /// </summary>
        private AccessStatus _accessMenuItems;

        /// <summary>
        /// Result of the last organization check; the OrganizationToken, TerminalId and
        /// OrganizationUrl setters reset it to None.
        /// </summary>
        private AccessStatus _accessOrganization;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Properties write straight into the loaded config object, so edits are what ConfigSave
        /// later stores. An edit resets the access state of the check that uses the value, so
        /// saving needs that check to pass again.
        /// </summary>
        public string MenuToken
        {
            get { return _ixtanoConfig.MenuToken; }

            set
            {
                if (_ixtanoConfig.MenuToken != value)
                {
                    _ixtanoConfig.MenuToken = value;
                    AccessMenuItems = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        public string OrganizationToken
        {
            get { return _ixtanoConfig.OrganizationToken; }

            set
            {
                if (_ixtanoConfig.OrganizationToken != value)
                {
                    _ixtanoConfig.OrganizationToken = value;
                    AccessOrganization = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TerminalId is looked up in the second step of OrganizationCheckAccess, so a change
        /// resets the organization status, not the menu one.
        /// </summary>
        public string TerminalId
        {
            get { return _ixtanoConfig.TerminalId; }

            set
            {
                if (_ixtanoConfig.TerminalId != value)
                {
                    _ixtanoConfig.TerminalId = value;
                    AccessOrganization = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        public string MenuUrl
        {
            get { return _ixtanoConfig.MenuUrl; }

            set
            {
                if (_ixtanoConfig.MenuUrl != value)
                {
                    _ixtanoConfig.MenuUrl = value;
                    AccessMenuItems = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        public string OrganizationUrl
        {
            get { return _ixtanoConfig.OrganizationUrl; }

            set
            {
                if (_ixtanoConfig.OrganizationUrl != value)
                {
                    _ixtanoConfig.OrganizationUrl = value;
                    AccessOrganization = AccessStatus.None;
                    OnPropertyChanged();
                }
            }
        }

        public AccessStatus AccessMenuItems
        {
            get { return _accessMenuItems; }

            set
            {
                if (_accessMenuItems != value)
                {
                    _accessMenuItems = value;
                    OnPropertyChanged();
                }
            }
        }

        public AccessStatus AccessOrganization
        {
            get { return _accessOrganization; }

            set
            {
                if (_accessOrganization != value)
                {
                    _accessOrganization = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Built from IxtanoConfig.Default, with the loading state turned on, a wait message and no
        /// view manager; IxtanoConfiguratorViewModel builds its model through this constructor.
        /// </summary>
        public IxtanoConfiguratorModel()
        {
            _ixtanoConfig = IxtanoConfig.Default;

            IsLoading = true;
            LoadingMessage = "Пожалуйста, подождите";
        }

        /// <summary>
        /// Loads the stored config and starts both checks at None, so saving stays blocked until
        /// CheckAccess succeeds for both.
        /// </summary>
        public IxtanoConfiguratorModel(IViewManager viewManager)
        {
            _ixtanoConfig = IxtanoConfigHelper.Load();

            _viewManager = viewManager;

            AccessMenuItems = AccessStatus.None;
            AccessOrganization = AccessStatus.None;
        }

        #endregion Constructors

        #region Handlers

        /// <summary>
        /// Calls the menu service with the current config. Success needs at least one item, so an
        /// empty menu counts as Fail, just like an exception. Failures are only logged here; unlike
        /// the organization check, no message is shown to the user.
        /// </summary>
        public void MenuItemsCheckAccess()
        {
            try
            {
                var menuItemsClient = new MenuItemsClient(_ixtanoConfig, Log.Logger, PluginContext.AppCache);

                var menuItems = menuItemsClient.GetMenuItems();

                if (menuItems.Any())
                {
                    AccessMenuItems = AccessStatus.Success;
                }
                else
                {
                    AccessMenuItems = AccessStatus.Fail;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);

                AccessMenuItems = AccessStatus.Fail;
            }
        }

        /// <summary>
        /// Works in two steps: the organization list must be non-empty, then the configured
        /// TerminalId must resolve to an organization. Each of these failures sets Fail and posts
        /// its own error message through PluginContext.Operations. An exception sets Fail and is
        /// only logged.
        /// </summary>
        public void OrganizationCheckAccess()
        {
            try
            {
                var organizationClient = new OrganizationClient(_ixtanoConfig, Log.Logger, PluginContext.AppCache);

                var organizations = organizationClient.GetOrganizations();

                if (organizations.Any() == false)
                {
                    AccessOrganization = AccessStatus.Fail;

                    PluginContext.Operations.AddErrorMessage("Не удалось получить доступ к списку организаций. Возможно введенный адрес или токен не верны.");
                    return;
                }

                // Reached only when the list returned at least one organization; a null result
                // here means the terminal id was not found.
                var organization = organizationClient.GetOrganization(_ixtanoConfig.TerminalId);

                if (organization == null)
                {
                    AccessOrganization = AccessStatus.Fail;

                    PluginContext.Operations.AddErrorMessage("Не удалось получить информацию об организации. Введенный id терминала не найден в ответе сервера.");
                    return;
                }

                AccessOrganization = AccessStatus.Success;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);

                AccessOrganization = AccessStatus.Fail;
            }
        }

        /// <summary>
        /// Runs both checks one after the other inside RunLoadingOperation, menu first.
        /// MenuItemsCheckAccess catches its own exceptions, so the organization check always runs
        /// and both statuses are refreshed on each call.
        /// </summary>
        public void CheckAccess()
        {
            RunLoadingOperation(() =>
            {
                MenuItemsCheckAccess();

                OrganizationCheckAccess();
            });
        }

        /// <summary>
        /// Checks the raw text in the view's boxes: both tokens and the terminal id must be
        /// non-blank, and both URLs must pass ServerAddressValidationRule. Any exception gives
        /// false, for example when ViewModel.Window is not an IxtanoConfiguratorView.
        /// </summary>
        public bool CanCheckAccess()
        {
            try
            {
                if (_ixtanoConfig == null)
                {
                    return false;
                }

                var view = ViewModel.Window as IxtanoConfiguratorView;

                if (new NotNullStringValidationRule().Validate(view.MenuTokenTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new NotNullStringValidationRule().Validate(view.OrganizationTokenTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new NotNullStringValidationRule().Validate(view.TerminalIdTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new ServerAddressValidationRule().Validate(view.MenuUrlTextBox.Text, null).IsValid == false)
                {
                    return false;
                }

                if (new ServerAddressValidationRule().Validate(view.OrganizationUrlTextBox.Text, null).IsValid == false)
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

        /// <summary>
        /// Without permission nothing happens. Otherwise the config is saved, the IxtanoConfig
        /// cache entry is replaced by the edited object with a one-minute expiry, and the view
        /// session closes.
        /// </summary>
        public void ConfigSave()
        {
            if (ViewModel.ShowCheckPermissionPopup(_viewManager))
            {
                RunLoadingOperation(() =>
                {
                    IxtanoConfigHelper.Save(_ixtanoConfig);
                    PluginContext.AppCache.Remove("IxtanoConfig");
                    PluginContext.AppCache.Add("IxtanoConfig", _ixtanoConfig, DateTimeOffset.Now.AddMinutes(1));

                    PluginContext.ViewSession.Close();
                });
            }
        }

        public bool CanConfigSave()
        {
            // CanCheckAccess comes first, so a stored Success is not enough while a box currently
            // holds invalid text.
            if (CanCheckAccess() == false)
            {
                return false;
            }

            // Access states are reset when their fields change, so only a success for the
            // current values counts.
            if (AccessMenuItems != AccessStatus.Success)
            {
                return false;
            }

            if (AccessOrganization != AccessStatus.Success)
            {
                return false;
            }

            return true;
        }

        #endregion Handlers
    }
}
