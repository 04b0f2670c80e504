/*
 * Wraps delegates as WPF ICommand objects. RelayCommand<T> casts the command parameter to T before
 * calling the execute and can-execute delegates. RelayCommand fixes T to object and adapts
 * parameterless delegates. Execute and CanExecute both log exceptions instead of throwing them,
 * and CanExecute reports false after one.
 */
using System;
using System.Windows.Input;

namespace Plugin.Ixtano.App.Wpf.Base
{
	/// <summary>
	/// Blank implementation for ICommand
	/// </summary>
	public class RelayCommand : RelayCommand<object>
	{
		public RelayCommand(Action<object> execute) : base(execute, arg => true)
		{
		}

		public RelayCommand(Action execute) : base(_ => execute(), arg => true)
		{
		}

		/// <summary>
		/// With only a can-execute delegate, the command does nothing when executed.
		/// </summary>
		public RelayCommand(Func<object, bool> canExecute) : base(_ => { }, arg => canExecute(arg))
		{
		}

		public RelayCommand(Func<bool> canExecute) : base(_ => { }, _ => canExecute())
		{
		}


		public RelayCommand(Action<object> execute, Func<object, bool> canExecute) : base(execute, arg => canExecute(arg))
		{
		}

		public RelayCommand(Action execute, Func<object, bool> canExecute) : base(_ => execute(), arg => canExecute(arg))
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute) : base(_ => execute(), _ => canExecute())
		{
		}

		public RelayCommand(Action<object> execute, Func<bool> canExecute) : base(execute, _ => canExecute())
		{
		}
	}

	/// <summary>
	/// Blank implementation for ICommand<T> based on
	/// https://github.com/MvvmCross/MvvmCross/blob/4.3.2/Mvx.Plugin.CommandWithParameter/Commands/MvxCommand_1.cs
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		internal readonly Action<object> _execute;
		internal readonly Func<object, bool> _canExecute;

		/// <summary>
		/// Handlers are attached to CommandManager.RequerySuggested, so WPF requeries CanExecute on
		/// its own global triggers rather than per command.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			_execute = (object o) => execute((T)o);
			// A null canExecute means the command is always enabled. The cast to T throws for a
			// parameter of another type, and CanExecute turns that into false.
			_canExecute = (object o) => canExecute?.Invoke((T)o) ?? true;
		}

		public void RaiseCanExecuteChanged()
		{
			// Asks WPF to requery every command, not only this one.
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
				_execute(parameter);
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}
	}
}
