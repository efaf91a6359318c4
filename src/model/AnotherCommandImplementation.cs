using System;
using System.Windows.Input;

namespace LiveVideoDownload.model
{
    public class AnotherCommandImplementation : ICommand
    {
        private readonly Action<object> _execute;

        public AnotherCommandImplementation()
        {
        }

        public AnotherCommandImplementation(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _execute != null;
        }

        public void Execute(object parameter)
        {
            _execute?.Invoke(parameter);
        }
    }
}
