using System;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Base
{
	/// <summary>
	/// Blank implementation for ICommand
	/// </summary>
	public class RelayCommand : RelayCommand<object>
	{
		/// <summary>
		/// Without a predicate (or with null), the command is always executable.
		/// </summary>
		public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null) : base(execute, canExecute)
		{
		}
	}

	/// <summary>
	/// Blank implementation for ICommand<T>
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		internal readonly Action<object> _execute;
		internal readonly Func<object, bool> _canExecute;

		public event EventHandler CanExecuteChanged
		{
			// Relies on CommandManager requery, so CanExecute is re-evaluated on WPF input events
			// or after RaiseCanExecuteChanged.
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			_execute = (object o) => execute((T)o);
			// A missing predicate means the command can always run. A parameter of the wrong type
			// makes the cast throw, and CanExecute then returns false.
			_canExecute = (object o) => canExecute?.Invoke((T)o) ?? true;
		}

		public void RaiseCanExecuteChanged()
		{
			CommandManager.InvalidateRequerySuggested();
		}

		public bool CanExecute(object parameter)
		{
			try
			{
				return _canExecute == null || _canExecute(parameter);
			}
			catch (Exception ex)
			{
				// An exception in the predicate disables the command instead of crashing the
				// binding.
				Serilog.Log.Error(ex, ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Executes the command and logs any error
		/// </summary>
		/// <param name="parameter">Command parameter</param>
		public void Execute(object parameter)
		{
			try
			{
				// Exceptions are logged and swallowed, so a failing command never escapes to the
				// dispatcher.
				_execute(parameter);
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}
	}
}
