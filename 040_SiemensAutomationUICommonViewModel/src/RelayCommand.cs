using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// A command that runs a delegate. CanExecute asks the given predicate (always true without
    /// one); CanExecuteChanged is raised when one of the watched properties of the source changes,
    /// so a bound button is enabled or disabled again.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;
        private readonly Func<object, bool> m_CanExecute;

        public RelayCommand(Action execute)
            : this(IgnoreParameter(execute), null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_Execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Lazy factories

        // The command is made on first use (the first read of the view-model's command property);
        // it watches the source's properties from then on.

        public static System.Lazy<RelayCommand> Lazy(Action execute)
        {
            return new System.Lazy<RelayCommand>(() => new RelayCommand(execute));
        }

        public static System.Lazy<RelayCommand> Lazy(Action<object> execute)
        {
            return new System.Lazy<RelayCommand>(() => new RelayCommand(execute));
        }

        public static System.Lazy<RelayCommand> Lazy(Action execute, Func<bool> canExecute, INotifyPropertyChanged source, params string[] propertyNames)
        {
            return Lazy(IgnoreParameter(execute), canExecute == null ? null : new Func<object, bool>(_ => canExecute()), source, propertyNames);
        }

        public static System.Lazy<RelayCommand> Lazy(Action<object> execute, Func<bool> canExecute, INotifyPropertyChanged source, params string[] propertyNames)
        {
            return Lazy(execute, canExecute == null ? null : new Func<object, bool>(_ => canExecute()), source, propertyNames);
        }

        public static System.Lazy<RelayCommand> Lazy(Action<object> execute, Func<object, bool> canExecute, INotifyPropertyChanged source, params string[] propertyNames)
        {
            return new System.Lazy<RelayCommand>(() =>
            {
                var command = new RelayCommand(execute, canExecute);
                if (source != null)
                {
                    // An empty name means all properties changed.
                    source.PropertyChanged += (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || propertyNames.Contains(e.PropertyName))
                        {
                            command.RaiseCanExecuteChanged();
                        }
                    };
                }
                return command;
            });
        }

        #endregion

        private static Action<object> IgnoreParameter(Action execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            return _ => execute();
        }
    }

    /// <summary>
    /// A command that can never run, for places where no command applies.
    /// </summary>
    public sealed class NullCommand : ICommand
    {
        public static NullCommand Instance { get; } = new NullCommand();

        private NullCommand()
        {
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return false;
        }

        public void Execute(object parameter)
        {
        }
    }

    public static class CommandExtensions
    {
        /// <summary>
        /// Runs the command only when it can execute with the parameter.
        /// </summary>
        public static void ExecuteConditionally(this ICommand command, object parameter = null)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
