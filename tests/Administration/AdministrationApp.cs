using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Ninject;
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    /// <summary>
    /// The administration as its host starts it: a kernel with the business layer's module and
    /// the view-model module (given the view manager), and the view-model factory from it. The
    /// test's thread is the UI thread: the view models continue their work in its context, which
    /// runs what they post while the test waits, as a dispatcher would.
    /// </summary>
    internal sealed class AdministrationApp : IDisposable
    {
        private readonly SynchronizationContext m_PreviousContext = SynchronizationContext.Current;

        public AdministrationApp()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            ViewManager = new TestViewManager();
            Kernel = new StandardKernel(new MultiuserAdministrationModule(), new MultiuserAdministrationViewModelModule(ViewManager));
            Factory = Kernel.Get<IViewModelFactory>();
        }

        public TestViewManager ViewManager { get; }

        public StandardKernel Kernel { get; }

        public IViewModelFactory Factory { get; }

        /// <summary>
        /// Waits until the condition holds, running meanwhile what the view models post to the UI
        /// thread (they finish their work in the background).
        /// </summary>
        public static void WaitUntil(Func<bool> condition, string what)
        {
            var context = SynchronizationContext.Current as UiContext;
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(120))
                {
                    Assert.True(false, "Timed out waiting until " + what);
                }
                if (context != null)
                {
                    context.RunPosted(TimeSpan.FromMilliseconds(20));
                }
                else
                {
                    Thread.Sleep(20);
                }
            }
        }

        /// <summary>
        /// Waits until the view model (and its children) have no operation running.
        /// </summary>
        public static void WaitIdle(ViewModelBase viewModel)
        {
            WaitUntil(() => !viewModel.IsBusy, viewModel.GetType().Name + " is idle (" + viewModel.BusyIndicatorCount + " " + ((viewModel as HierarchicalViewModelBase)?.IsChildNodeBusy) + ")");
        }

        /// <summary>
        /// Closes the connections the administration opened (the host's process end would), then
        /// the kernel.
        /// </summary>
        public void Dispose()
        {
            var facade = Kernel.Get<ICommunicationFacade>();
            var inner = facade.GetType().GetField("m_InnerFacade", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(facade);
            (inner as IDisposable)?.Dispose();
            Kernel.Dispose();
            SynchronizationContext.SetSynchronizationContext(m_PreviousContext);
        }

        /// <summary>
        /// The UI thread's context: posted work is queued and run by the waiting test thread.
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                m_Queue.Add(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            /// <summary>
            /// Runs what was posted, waiting for the first item at most the given time.
            /// </summary>
            public void RunPosted(TimeSpan wait)
            {
                Action action;
                if (m_Queue.TryTake(out action, wait))
                {
                    action();
                    while (m_Queue.TryTake(out action))
                    {
                        action();
                    }
                }
            }
        }
    }
}
