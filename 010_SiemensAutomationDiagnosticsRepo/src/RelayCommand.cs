using System;
using System.Windows.Input;

namespace Siemens.Automation.Diagnostics.Report.Viewer
{
    /// <summary>
    /// Command that runs a view-model method; WPF asks CanExecute again whenever it re-queries its
    /// commands.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action m_Execute;
        private readonly Func<bool> m_CanExecute;

        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        /// <summary>
        /// The command is created on first use of Value.
        /// </summary>
        public static Lazy<RelayCommand> Lazy(Action execute)
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(execute));
        }

        public static Lazy<RelayCommand> Lazy(Action execute, Func<bool> canExecute)
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(execute, canExecute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute();
        }

        public void Execute(object parameter)
        {
            m_Execute();
        }
    }
}
