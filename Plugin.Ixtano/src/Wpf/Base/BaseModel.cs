/*
 * Holds the shared state for view models: a loading flag and message, change notification that is
 * forwarded to an attached BaseViewModel, and a helper that runs work off the UI thread. Property
 * setters raise PropertyChanged only when the value changes. Each notification also goes to
 * ViewModel.OnPropertyChanged when a ViewModel is set. RunLoadingOperation sets the loading state,
 * runs the action on the thread pool with a time limit, and clears the flag afterwards. Run is an
 * empty hook that MvvmFactory calls after it binds the model, view model and view.
 */
using Serilog;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Plugin.Ixtano.App.Wpf.Base
{
    /// <summary>
    /// Базовая модель представления
    /// </summary>
    public abstract class BaseModel : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose(bool) call, so any later call returns at once.
        /// </summary>
        private bool _disposedValue;

        /// <summary>
        /// Обёртка для MVVM модели
        /// </summary>
        public BaseViewModel ViewModel { get; set; }

        private bool _isLoading;

        /// <summary>
        /// Признак обработки операции
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Equal values return early, so bindings are never told of a change that did not
                // happen.
                if (_isLoading == value)
                    return;

                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private string _loadingMessage;

        /// <summary>
        /// Текст расширенного состояния ожидания
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                if (_loadingMessage == value)
                    return;

                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// Empty hook. MvvmFactory calls it after the view model and DataContext are wired, so an
        /// override can start loading with the bindings already in place.
        /// </summary>
        internal virtual void Run()
        {

        }

        #region Notificate
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомляет представление об изменении свойств объекта
        /// </summary>
        /// <param name="prop">Свойство</param>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // The event is raised for direct subscribers first. The same property name is then
            // forwarded to the attached view model, which the view uses as its DataContext.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            ViewModel?.OnPropertyChanged(prop);
        }
        #endregion

        #region Событие
        /// <summary>
        /// Сообщает о событии на форме
        /// </summary>
        /// <param name="body">Текст сообщения</param>
        /// <param name="title">Заголовок сообщения</param>
        public delegate void MessageHandler(string body, string title);
        #endregion

        #region Extension

        /// <summary>
        /// Устанавливает состояние ожидания с указанным сообщением
        /// </summary>
        public void SetLoadingMessage(string text = null)
        {
            IsLoading = true;
            // A null text falls back to the default waiting message.
            LoadingMessage = text ?? "Подождите пожалуйста";
        }

        /// <summary>
        /// Выполняет операцию, с учётом состояния ожидания.
        /// Автоматически устанавливает и очищает сообщение ожидания с текстом по умолчанию.
        /// </summary>
        public void RunLoadingOperation(Action action, TimeSpan? timeout = null)
        {
            // A null timeout means 15 seconds.
            timeout = timeout ?? TimeSpan.FromSeconds(15);

            SetLoadingMessage();

            Task.Run(() =>
            {
                try
                {
                    // The inner task runs the action. Wait returns when the action finishes or the
                    // timeout passes. On timeout the action keeps running, but the finally block
                    // still clears the loading flag.
                    Task.Run(() =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, ex.Message);
                        }
                    }).Wait(timeout.Value);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
                finally
                {
                    // Runs whether the action ended, failed or timed out.
                    ClearLoadingMessage();
                }
            });
        }

        /// <summary>
        /// Очищает сообщение о состоянии ожидания
        /// </summary>
        public void ClearLoadingMessage()
        {
            // Only the flag is reset; LoadingMessage keeps its text until the next
            // SetLoadingMessage.
            IsLoading = false;
        }
        #endregion

        #region IDisposable Support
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
                // Dropping all handlers releases the subscribers this model holds.
                PropertyChanged = null;
            }
            
            _disposedValue = true;
        }
        
        ~BaseModel()
        {
            Dispose(false);
        }
        #endregion
    }
}
