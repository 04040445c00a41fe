/*
 * Wraps an execute delegate and an optional can-execute predicate as a WPF ICommand, so views can
 * bind controls to view-model logic. The predicate is checked both when the control is enabled or
 * disabled and again just before the action runs.
 */
using System;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ZwSoft.ZwCAD.ApplicationServices;

namespace BelbeRio.Utility
{
    /// <summary>
    /// 命令类, ICommand的实现, 用于实现UI 控制与业务逻辑
    /// </summary>
    public class BaseCommand : ICommand
    {
        Func<object, bool> _canExecute;
        Action<object> _execute;

        /// <summary>
        /// Handlers are hooked to CommandManager.RequerySuggested only when a predicate exists.
        /// With no predicate, CanExecute always returns true, so there is nothing to re-query.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add 
            {   if (_canExecute != null)
                    CommandManager.RequerySuggested += value; 
            }
            remove 
            { 
                if (_canExecute != null) 
                    CommandManager.RequerySuggested -= value; 
            }
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null) return true;
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // CanExecute is checked again here, so a direct call with a parameter that the
            // predicate rejects does nothing.
            if (_execute != null && CanExecute(parameter))
            {
                _execute(parameter);
            }  
        }

        public BaseCommand(Action<object> execute)
            :this(execute, null) { }

        public BaseCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
    }
}
