using System;
using System.Windows.Input;

namespace Plugin.ZendeNix.App.Wpf.Base
{
    /// <summary>
    /// Команда представления; ошибки выполнения только логируются
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Always executable. CanExecuteChanged only forwards the CommandManager requery and never
        /// changes this result.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            try
            {
                _execute();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so it never reaches the WPF dispatcher
                // and the caller sees no failure.
                Serilog.Log.Error(ex, ex.Message);
            }
        }
    }
}
