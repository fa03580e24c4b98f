using System;
using System.Windows.Input;

namespace MelreVio.App.Content.Mvvm
{
    /// <summary>
    /// A command with the label of the button that shows it; it can always execute.
    /// </summary>
    public class UICommand : ICommand
    {
        private readonly Action<object> _Execute;

        public UICommand(string label, Action<object> execute)
        {
            Label = label;
            _Execute = execute;
        }

        public string Label { get; }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _Execute(parameter);
    }
}
