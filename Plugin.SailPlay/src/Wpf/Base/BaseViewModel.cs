using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Базовая обёртка модели для привязки к представлению
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Модель представления; derived view models hide it with their own typed property.
        /// </summary>
        public BaseModel Model { get; set; }

        /// <summary>
        /// Окно, к которому привязана модель
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// Элемент управления, к которому привязана модель
        /// </summary>
        public UserControl UserControl { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Привязывает модель, so that the model's notifications reach this view model.
        /// </summary>
        public void SetModel(BaseModel model)
        {
            Model = model;
            model.ViewModel = this;
        }

        /// <summary>
        /// Уведомляет представление об изменении свойства
        /// </summary>
        public void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
