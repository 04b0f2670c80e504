using System.Collections.ObjectModel;
using Clients.ZendeNix.Models;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Models;

namespace Plugin.ZendeNix.App.Wpf.ViewModels
{
    internal class SettingPosViewModel : BaseViewModel
    {
        public new SettingPosModel Model => base.Model as SettingPosModel;

        public ObservableCollection<PosResponse> PosList => Model?.PosList;

        public int SelectedPos
        {
            // Without a model the getter returns 0, while the setters and commands below use Model
            // directly.
            get => Model?.SelectedPos ?? 0;
            set => Model.SelectedPos = value;
        }

        public string NameNewPos
        {
            get => Model?.NameNewPos;
            set => Model.NameNewPos = value;
        }

        /// <summary>
        /// Each read of a command property creates a new RelayCommand.
        /// </summary>
        public RelayCommand CreatePosCommand => new RelayCommand(() => Model.CreatePos());

        public RelayCommand SavePosKeyCommand => new RelayCommand(() => Model.SavePosKey());

        public RelayCommand CloseCommand => new RelayCommand(() => Window.Close());
    }
}
