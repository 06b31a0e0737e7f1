/*
 * Runs actions or functions through a dispatcher, synchronously or queued.
 */
using System;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Threading
{
    public interface IDispatcher
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);

        T Invoke<T>(Func<T> func);
    }
}
