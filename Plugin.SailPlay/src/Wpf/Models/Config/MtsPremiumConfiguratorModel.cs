/*
 * Drives the MTS Premium settings window: it edits an authorization token and a location id,
 * checks them against the server, and saves them after the user confirms the returned address and
 * passes a permission check. The constructor fills both fields from PluginContext.MtsConfig. The
 * keyboard methods each edit one field and reset the outcome. Apply runs the check as a loading
 * operation and ends in one of three stages. The Set*Stage helpers keep SuccessStage and FailStage
 * from both being true, and DefaultStage is derived from them, so both setters also notify
 * DefaultStage.
 */
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Models;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views.Config;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Windows;
using Plugin.SailPlay.App.Helpers.Config;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    public class MtsPremiumConfiguratorModel : BaseModel
    {
        private readonly IViewManager _viewManager;

        /// <summary>
        /// Outcome flags of the last Apply. Change them only through SetSuccessStage, SetFailStage
        /// or SetDefaultStage so they stay exclusive.
        /// </summary>
        private bool _successStage;
        private bool _failStage;

        private string _authorizationToken;
        private string _locationId;

        public bool SuccessStage
        {
            get => _successStage;
            set
            {
                if (!_successStage.Equals(value))
                {
                    _successStage = value;
                    OnPropertyChanged("DefaultStage");
                    OnPropertyChanged("SuccessStage");
                }
            }
        }

        public bool FailStage
        {
            get => _failStage;
            set
            {
                if (!_failStage.Equals(value))
                {
                    _failStage = value;
                    OnPropertyChanged("DefaultStage");
                    OnPropertyChanged("FailStage");
                }
            }
        }

        public bool DefaultStage
        {
            // There is no backing field: this value changes only when a stage flag does, which is
            // why both stage setters raise this name too.
            get => !SuccessStage && !FailStage;
        }

        public string AuthorizationToken
        {
            get => _authorizationToken;
            set
            {
                if (_authorizationToken != value)
                {
                    _authorizationToken = value;
                    OnPropertyChanged("AuthorizationToken");
                }
            }
        }

        public string LocationId
        {
            get => _locationId;
            set
            {
                if (_locationId != value)
                {
                    _locationId = value;
                    OnPropertyChanged("LocationId");
                }
            }
        }

        public MtsPremiumConfiguratorModel(IViewManager viewManager)
        {
            _viewManager = viewManager;

            RunLoadingOperation(() =>
                {
                    SetDefaultStage();
                    AuthorizationToken = PluginContext.MtsConfig.AuthorizationToken;
                    LocationId = PluginContext.MtsConfig.LocationId;
                }
            );
        }

        public void ShowAuthorizationTokenKeyboard()
        {
            try
            {
                // Input is capped at 128 characters. Any edit clears an earlier success or
                // failure, so the stage no longer describes values that have since changed.
                AuthorizationToken = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, "",
                    AuthorizationToken, 128);
                SetDefaultStage();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void ShowLocationIdKeyboard()
        {
            try
            {
                LocationId = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, "",
                    LocationId, 128);
                SetDefaultStage();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void Cancel()
        {
            ViewModel.Window.Dispatcher.Invoke(() =>
                {
                    ViewModel.Window.Close();
                }
            );
        }

        public void Apply()
        {
            RunLoadingOperation(() =>
                {
                    try
                    {
                        // The server address is kept from the current config; only the edited
                        // token and location id are tried.
                        var newConfig = new MtsConfig
                        {
                            Server = PluginContext.MtsConfig.Server,
                            AuthorizationToken = AuthorizationToken,
                            LocationId = LocationId
                        };

                        var client = new PremiumClient(newConfig, null);
                        // The request is sent with the unsaved values, so nothing is stored before
                        // the server answers.
                        var response = client.GetLocationData(LocationId);

                        // The outcome is decided on the window's dispatcher because it opens a
                        // dialog and changes bound stage flags. A transport failure or an empty
                        // body both end in the fail stage.
                        ViewModel.Window.Dispatcher.Invoke(() =>
                            {
                                if (response.ResponseStatus != RestSharp.ResponseStatus.Completed)
                                {
                                    SetFailStage();
                                }
                                else if (response.Data == null)
                                {
                                    SetFailStage();
                                }
                                else if (CheckingPointSaleDataView.Generator(response.Data.Address).ShowDialog() == true)
                                {
                                    // The window is minimized before the permission popup and
                                    // restored to maximized by the finally block, including when
                                    // the popup is refused.
                                    ViewModel.Window.Dispatcher.Invoke(() =>
                                    {
                                        ViewModel.Window.WindowState = WindowState.Minimized;
                                    });

                                    // A null answer from the permission popup leaves the config
                                    // unsaved and the stage as it was. The return leaves only this
                                    // dispatcher lambda, so the finally block still runs.
                                    if (_viewManager.ShowCheckPermissionPopup("B_ADM", true) == null) return;

                                    // The running config is updated first, and then newConfig,
                                    // which holds the same token and location id, is written by
                                    // MtsConfigHelper.
                                    PluginContext.MtsConfig.AuthorizationToken = AuthorizationToken;
                                    PluginContext.MtsConfig.LocationId = LocationId;
                                    MtsConfigHelper.Save(newConfig);

                                    SetSuccessStage();
                                }
                                else
                                {
                                    // Declining the address dialog resets to the default stage
                                    // without saving.
                                    SetDefaultStage();
                                }
                            }
                        );
                    }
                    finally
                    {
                        // This runs whether the check succeeds, fails or throws, so the window is
                        // not left minimized and the loading message is cleared.
                        ViewModel.Window.Dispatcher.Invoke(() =>
                            {
                                ViewModel.Window.WindowState = WindowState.Maximized;
                            }
                        );
                        ClearLoadingMessage();
                    }
                }
            );
        }

        /// <summary>
        /// Empties both fields but leaves the stage flags and the saved config untouched.
        /// </summary>
        public void ClearingInput()
        {
            try
            {
                AuthorizationToken = string.Empty;
                LocationId = string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        private void SetSuccessStage()
        {
            FailStage = false;
            SuccessStage = true;
        }

        private void SetFailStage()
        {
            FailStage = true;
            SuccessStage = false;
        }

        private void SetDefaultStage()
        {
            FailStage = false;
            SuccessStage = false;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {

            }
            base.Dispose(disposing);
        }
    }
}
