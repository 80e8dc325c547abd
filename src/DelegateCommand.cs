/*
 * Wraps a parameterless action and an optional predicate as a WPF ICommand; the command parameter
 * is ignored, and WPF's CommandManager decides when CanExecute is asked again.
 */
using System;
using System.Windows.Input;

namespace CaldaVel
{
    /// <summary>
    /// Runs CommandAction on execute. Without a CanExecuteFunc the command can always run.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }
        public Func<bool> CanExecuteFunc { get; set; }

        public void Execute(object parameter)
        {
            // CommandAction must be set before the command runs.
            CommandAction();
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join CommandManager.RequerySuggested, so WPF re-checks CanExecute after its
            // own input events; the command never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
