using System;
using System.Threading;
using System.Threading.Tasks;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Base of the administration view models: the errors of the last operations (each kind once),
    /// a busy indicator counted over the running operations, and background tasks whose results
    /// are applied in the context of the caller (the UI thread).
    /// </summary>
    public abstract class ViewModelBase : NotifyObject
    {
        private bool m_HasErrors;
        private int m_BusyIndicatorCount;

        public ObservableHashSet<ErrorViewModel> Errors { get; } = new ObservableHashSet<ErrorViewModel>();

        public virtual bool HasErrors
        {
            get { return m_HasErrors; }
            set { UpdateProperty(ref m_HasErrors, value); }
        }

        /// <summary>
        /// The number of operations of this view model that are still running.
        /// </summary>
        public int BusyIndicatorCount => Volatile.Read(ref m_BusyIndicatorCount);

        [DependsOn(nameof(BusyIndicatorCount))]
        public virtual bool IsBusy => BusyIndicatorCount > 0;

        /// <summary>
        /// Counts one running operation until the returned object is disposed (once).
        /// </summary>
        protected IDisposable CreateBusyIndicator()
        {
            Interlocked.Increment(ref m_BusyIndicatorCount);
            OnPropertyChanged(nameof(BusyIndicatorCount));
            return new UniversalDisposable(() =>
            {
                Interlocked.Decrement(ref m_BusyIndicatorCount);
                OnPropertyChanged(nameof(BusyIndicatorCount));
            });
        }

        protected void ResetErrors()
        {
            Errors.Clear();
            HasErrors = false;
        }

        /// <summary>
        /// Shows the exception in Errors: an administration exception by its kind, any other one as
        /// an unknown error.
        /// </summary>
        protected void HandleException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            var administrationException = exception as AdministrationException;
            Errors.Add(administrationException != null
                ? administrationException.ToErrorViewModel()
                : new ErrorViewModel(ErrorType.Unknown, exception));
            HasErrors = true;
        }

        /// <summary>
        /// True when the task ran to its end; a failed task puts its exceptions into Errors, a
        /// cancelled one is only false.
        /// </summary>
        protected bool CheckTask(Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (task.IsFaulted)
            {
                foreach (var exception in task.Exception.Flatten().InnerExceptions)
                {
                    HandleException(exception);
                }
                return false;
            }

            return !task.IsCanceled;
        }

        /// <summary>
        /// Runs the action in the background; then, in the caller's context, the cleanup action,
        /// and the write action when it succeeded or the reset action when it failed.
        /// </summary>
        protected void RunBackgroundTask(Action backgroundAction, Action writeAction = null, Action resetUIAction = null, Action cleanupAction = null)
        {
            if (backgroundAction == null)
            {
                throw new ArgumentNullException(nameof(backgroundAction));
            }

            RunBackgroundTask<object>(
                () =>
                {
                    backgroundAction();
                    return null;
                },
                writeAction == null ? null : new Action<object>(_ => writeAction()),
                resetUIAction,
                cleanupAction);
        }

        protected void RunBackgroundTask<T>(Func<T> readFunc, Action<T> writeAction = null, Action cleanupAction = null)
        {
            RunBackgroundTask(readFunc, writeAction, null, cleanupAction);
        }

        /// <summary>
        /// Reads in the background; then, in the caller's context, runs the cleanup action, and
        /// hands the result to the write action or, when reading failed (the error is in Errors),
        /// runs the reset action. The view model is busy until then.
        /// </summary>
        protected void RunBackgroundTask<T>(Func<T> readFunc, Action<T> writeAction, Action resetUIAction, Action cleanupAction)
        {
            if (readFunc == null)
            {
                throw new ArgumentNullException(nameof(readFunc));
            }

            var busyIndicator = CreateBusyIndicator();
            Task.Run(readFunc).ContinueInCurrentContext(task =>
            {
                using (busyIndicator)
                {
                    cleanupAction?.Invoke();
                    if (CheckTask(task))
                    {
                        writeAction?.Invoke(task.Result);
                    }
                    else
                    {
                        resetUIAction?.Invoke();
                    }
                }
            });
        }
    }
}
