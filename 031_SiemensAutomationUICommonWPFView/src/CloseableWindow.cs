using System.ComponentModel;
using System.Windows;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.UI.Common.WPF.View
{
    /// <summary>
    /// A Window that can be closed by another object such as a ViewModel.
    /// This window is intended to be used with the Model-View-ViewModel pattern.
    /// </summary>
    public class CloseableWindow : CustomWindow
    {
        /// <summary>
        /// Initializes a new instance of the CloseableWindow class.
        /// </summary>
        /// <remarks>
        /// As a convenience, a Window can be associated with an ICloseable instance
        /// as its DataContext, and the Window will register with the
        /// ICloseable.CloseViewRequested event automatically, so no events have to be handled
        /// directly or via behaviors.
        /// </remarks>
        public CloseableWindow()
        {
            // Attached once; each handler reads DataContext when it runs, so a view model set
            // later still takes part.
            DataContextChanged += HandleDataContextChanged;
            Closing += HandleClosing;
            Closed += HandleClosed;
        }

        private void HandleClosed(object sender, System.EventArgs e)
        {
            ICloseable dataContext = DataContext as ICloseable;
            if (dataContext != null)
            {
                dataContext.CloseViewRequested -= HandleCloseViewRequested;
                dataContext.OnViewClosed();
            }
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clean up: in case the data context changes after we have attached to
            // its close event, detach from the old instance of ICloseable.
            ICloseable oldCloseable = e.OldValue as ICloseable;
            if (oldCloseable != null)
            {
                oldCloseable.CloseViewRequested -= HandleCloseViewRequested;
            }

            // Hook up to the close event of the new instance of ICloseable.    
            ICloseable closeable = e.NewValue as ICloseable;
            if (closeable != null)
            {
                closeable.CloseViewRequested += HandleCloseViewRequested;
            }
        }

        /// <summary>
        /// Runs for every close attempt, the title-bar button as well as a view-model request, so
        /// CanClose can veto both.
        /// </summary>
        private void HandleClosing(object sender, CancelEventArgs e)
        {
            // Cancel the close if the ICloseable data context does not allow it.
            ICloseable closeable = DataContext as ICloseable;
            if (closeable != null)
            {
                if (!closeable.CanClose)
                {
                    e.Cancel = true;    
                }
            }
        }

        private void HandleCloseViewRequested(object sender, HandledEventArgs e)
        {
            // If several windows share one view model, only the first to see the request closes.
            if (!e.Handled)
            {
                // Set the handled flag to true to indicate that the event has been handled.
                e.Handled = true;
                // Runs Close on the UI thread, so the request may come from another thread; the
                // caller blocks until Close returns.
                Application.Current.Dispatcher.Invoke(Close); 
            }
        }
    }
}
