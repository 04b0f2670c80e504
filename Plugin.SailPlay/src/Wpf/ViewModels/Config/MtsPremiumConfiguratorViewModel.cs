/*
 * Wraps an MtsPremiumConfiguratorModel for a WPF view: the token and location fields, the stage
 * flags and the keyboard, apply, cancel and clear commands all pass straight to the model. The
 * constructor creates no model, so every setter and command needs base.Model to already hold that
 * type.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models.Config;

namespace Plugin.SailPlay.App.Wpf.ViewModels.Config
{
    public class MtsPremiumConfiguratorViewModel : BaseViewModel
    {
        public new MtsPremiumConfiguratorModel Model =>
            base.Model as MtsPremiumConfiguratorModel;

        public string AuthorizationToken
        {
            get => Model?.AuthorizationToken;
            set => Model.AuthorizationToken = value;
        }
        public string LocationId
        {
            get => Model?.LocationId;
            set => Model.LocationId = value;
        }

        /// <summary>
        /// Without a model both outcome flags read false while DefaultStage reads true, so the view
        /// falls back to its default stage.
        /// </summary>
        public bool SuccessStage
        {
            get => Model?.SuccessStage ?? false;
            set => Model.SuccessStage = value;
        }
        public bool FailStage
        {
            get => Model?.FailStage ?? false;
            set => Model.FailStage = value;
        }
        public bool DefaultStage =>
            Model?.DefaultStage ?? true;

        /// <summary>
        /// Each read of a command property builds a new RelayCommand.
        /// </summary>
        public RelayCommand ShowAuthorizationTokenKeyboardCommand => new RelayCommand(_ =>
            Model.ShowAuthorizationTokenKeyboard());
        public RelayCommand ShowLocationIdKeyboardCommand => new RelayCommand(_ =>
            Model.ShowLocationIdKeyboard());
        public RelayCommand ApplyCommand => new RelayCommand(_ => Model.Apply());
        public RelayCommand CancelCommand => new RelayCommand(_ => Model.Cancel());
        public RelayCommand ClearingInputCommand => new RelayCommand(_ => Model.ClearingInput());

        public MtsPremiumConfiguratorViewModel()
        {
        }
    }
}
