using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Plugin.ZendeNix.App.Wpf.Base
{
    /// <summary>
    /// Базовая модель представления
    /// </summary>
    public abstract class BaseModel : IDisposable
    {
        private bool _disposedValue;

        /// <summary>
        /// Обёртка для MVVM модели
        /// </summary>
        public BaseViewModel ViewModel { get; set; }

        /// <summary>
        /// Hook called by MvvmFactory right after the model is attached to its view. Override it to
        /// start loading data.
        /// </summary>
        internal virtual void Run()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомляет представление об изменении свойств объекта
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // Notifies direct subscribers and then the wrapping ViewModel, which is what the view
            // actually binds to.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            ViewModel?.OnPropertyChanged(prop);
        }

        /// <summary>
        /// Sets the field and notifies the view when the value changes.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string prop = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(prop);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
                return;
            if (disposing)
            {
                PropertyChanged = null;
            }

            _disposedValue = true;
        }
    }
}
