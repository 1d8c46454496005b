using System;
using System.Windows.Input;

namespace QuoteTest.Components.Utilities
{
    /// <summary>
    /// Command that runs a parameterless action on every tap; it is always executable.
    /// </summary>
    public class TapCommand : ICommand
    {
        private readonly Action action;

        public event EventHandler CanExecuteChanged;

        public TapCommand(Action action)
        {
            this.action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            action();
        }
    }
}
