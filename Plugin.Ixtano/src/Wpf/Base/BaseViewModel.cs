using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Resto.Front.Api.UI;

namespace Plugin.Ixtano.App.Wpf.Base
{
    /// <summary>
    /// Базовая обёртка MVVM: хранит модель и окно/контрол, к которым привязано представление.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public BaseModel Model { get; set; }

        public Window Window { get; set; }

        public UserControl UserControl { get; set; }

        /// <summary>
        /// Состояние ожидания модели для LoadPanel: модель пересылает сюда уведомления об этих свойствах.
        /// </summary>
        public bool IsLoading => Model?.IsLoading ?? false;

        public string LoadingMessage => Model?.LoadingMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Привязывает модель, чтобы её уведомления доходили до представления.
        /// </summary>
        public void SetModel(BaseModel model)
        {
            Model = model;
            model.ViewModel = this;
        }

        public void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Запрашивает у терминала права администратора; без менеджера окон или без прав — false.
        /// </summary>
        public bool ShowCheckPermissionPopup(IViewManager viewManager)
        {
            return viewManager?.ShowCheckPermissionPopup("B_ADM", true) != null;
        }
    }
}
