namespace Intel.Ixterix.Common.Wpf
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that runs the given action with the command parameter; it can always execute
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// The action run by Execute
        /// </summary>
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Never raised, since CanExecute never changes
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
