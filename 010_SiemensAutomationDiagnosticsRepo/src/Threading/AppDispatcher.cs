using System;
using System.Windows;
using System.Windows.Threading;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Threading
{
    /// <summary>
    /// Runs work on the dispatcher of the running WPF application (its UI thread).
    /// </summary>
    public class AppDispatcher : IDispatcher
    {
        private static Dispatcher Dispatcher
        {
            get { return Application.Current.Dispatcher; }
        }

        public void Invoke(Action action)
        {
            Dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        public T Invoke<T>(Func<T> func)
        {
            return Dispatcher.Invoke(func);
        }
    }
}
