/*
 * Adapts an Action<object> into an ICommand; because the event accessors store nothing, bound
 * controls are never asked to re-check CanExecute.
 */
using System;
using System.Windows.Input;

namespace LiveVideoDownload.model
{
    public class AnotherCommandImplementation : ICommand
    {
        private readonly Action<object> _execute;

        /// <summary>
        /// Leaves _execute null, so CanExecute returns false and Execute does nothing.
        /// </summary>
        public AnotherCommandImplementation()
        {
        }

        public AnotherCommandImplementation(Action<object> execute)
        {
            _execute = execute;
        }

        // 命令一经建好就一直可用
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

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
