using System.ComponentModel;
using System.Windows;

namespace Plugin.ZendeNix.App.Wpf.Base
{
    /// <summary>
    /// Базовая обёртка модели, к которой привязывается представление
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public BaseModel Model { get; private set; }

        // Held as object, so that the type still loads where WPF is absent (models run headless under Mono).
        private object _window;

        /// <summary>
        /// The window the view model is bound to; set by MvvmFactory.
        /// </summary>
        public Window Window
        {
            get => (Window)_window;
            set => _window = value;
        }

        public void SetModel(BaseModel model)
        {
            Model = model;
            model.ViewModel = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
