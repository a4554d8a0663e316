/*
 * Wraps a delegate as an ICommand. With no canExecute the command is always enabled, and
 * CanExecuteChanged fires only when RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// A button's action for the views to bind to.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// Both methods ignore the parameter.
        /// </summary>
        public bool CanExecute(object parameter) { return m_canExecute == null || m_canExecute(); }

        public void Execute(object parameter) { m_execute(); }

        public void RaiseCanExecuteChanged() { CanExecuteChanged?.Invoke(this, EventArgs.Empty); }
    }
}
