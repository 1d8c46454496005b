/*
 * ICommand that passes Execute's parameter to the callback given at construction and always
 * reports that it can run.
 */
using System;
using System.Windows.Input;

namespace QuoteTest.Components.Utilities
{
    public class DelegateCommand : ICommand
    {
        Action<Object> Callback;
        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<Object> Callback)
        {
            this.Callback = Callback;
        }

        public bool CanExecute(Object parameter)
        {
            return true;
        }

        public void Execute(Object parameter)
        {
            // A null callback makes Execute do nothing.
            Callback?.Invoke(parameter);
        }
    }
}
