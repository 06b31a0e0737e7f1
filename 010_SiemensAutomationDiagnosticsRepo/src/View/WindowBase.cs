/*
 * Base window that closes itself when its view model asks and remembers its size and maximized
 * state. On each DataContext change it moves the CloseViewRequested subscription from the old
 * ICloseable view model to the new one, and it keeps the new INotifyViewClosed to notify after the
 * window closes. When Initialized fires it applies the saved width, height and maximized state,
 * and size and state changes write back to the same object. That object comes from
 * GetSavedWindowState, which returns null here, so persistence only happens in subclasses that
 * override it.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel;
using Siemens.Automation.Diagnostics.Report.Viewer.Threading;
using System;
using System.ComponentModel;
using System.Windows;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    public class WindowBase : Window
    {
        private readonly IDispatcher m_Dispatcher;
        private INotifyViewClosed m_NotifyViewClosedViewModel;

        public WindowBase()
            : this(new AppDispatcher())
        {
        }

        public WindowBase(IDispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            m_Dispatcher = dispatcher;

            DataContextChanged += HandleDataContextChanged;
            SizeChanged += HandleSizeChanged;
            StateChanged += HandleStateChanged;
            Closed += HandleClosed;

            // Initialized is raised while a subclass runs InitializeComponent, so an overriding
            // GetSavedWindowState must already work at that point.
            Initialized += (s, e) =>
            {
                LoadFromSavedWindowState();
            };
        }

        private void LoadFromSavedWindowState()
        {
            ISavedWindowState savedWindowState = GetSavedWindowState();

            if (savedWindowState == null)
            {
                return;
            }

            // Stored sizes of zero or less are skipped, so the window keeps its XAML size.
            if (savedWindowState.Width > 0)
            {
                Width = savedWindowState.Width;
            }

            if (savedWindowState.Height > 0)
            {
                Height = savedWindowState.Height;
            }

            if (savedWindowState.IsMaximized)
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ICloseable oldViewModel = e.OldValue as ICloseable;

            if (oldViewModel != null)
            {
                oldViewModel.CloseViewRequested -= HandleCloseViewRequested;
            }

            ICloseable newViewModel = e.NewValue as ICloseable;

            if (newViewModel != null)
            {
                newViewModel.CloseViewRequested += HandleCloseViewRequested;
            }

            m_NotifyViewClosedViewModel = e.NewValue as INotifyViewClosed;
        }

        private void HandleCloseViewRequested(object sender, HandledEventArgs e)
        {
            // The Handled flag means only the first window receiving a request closes, and any
            // other handler on the same event sees it as already handled.
            if (!e.Handled)
            {
                m_Dispatcher.Invoke(() => { this.Close(); });
                e.Handled = true;
            }
        }

        private void HandleStateChanged(object sender, EventArgs e)
        {
            ISavedWindowState savedWindowState = GetSavedWindowState();

            if (savedWindowState == null)
            {
                return;
            }

            savedWindowState.IsMaximized = WindowState == WindowState.Maximized;
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ISavedWindowState savedWindowState = GetSavedWindowState();

            if (savedWindowState == null)
            {
                return;
            }

            // Size is recorded only while not maximized, so the restored size survives maximizing.
            // The cast truncates, e.g. 800.7 becomes 800.
            if (WindowState != WindowState.Maximized)
            {
                savedWindowState.Height = (int) this.Height;
                savedWindowState.Width = (int) this.Width;
            }
        }

        private void HandleClosed(object sender, EventArgs e)
        {
            // Unsubscribes from the view model so a closed window no longer reacts to its close
            // requests.
            ICloseable closeable = DataContext as ICloseable;
            if (closeable != null)
            {
                closeable.CloseViewRequested -= HandleCloseViewRequested;
            }

            if (m_NotifyViewClosedViewModel != null)
            {
                m_NotifyViewClosedViewModel.OnViewClosed();
            }
        }

        protected virtual ISavedWindowState GetSavedWindowState()
        {
            return null;
        }
    }
}
