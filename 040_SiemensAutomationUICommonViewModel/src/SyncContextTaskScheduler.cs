using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// Runs tasks by posting them to a SynchronizationContext, so view-model code continues on the
    /// thread that owns the context (the UI thread).
    /// </summary>
    public sealed class SyncContextTaskScheduler : TaskScheduler
    {
        private readonly SynchronizationContext m_Context;

        public SyncContextTaskScheduler(SynchronizationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            m_Context = context;
        }

        /// <summary>
        /// A scheduler for the calling thread's context. A thread without one gets the default
        /// context, which runs the tasks on the thread pool.
        /// </summary>
        public static SyncContextTaskScheduler GetCurrent()
        {
            return new SyncContextTaskScheduler(SynchronizationContext.Current ?? new SynchronizationContext());
        }

        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            m_Context.Post(_ => TryExecuteTask(task), null);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Inline only when already inside the context.
            return SynchronizationContext.Current == m_Context && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return Enumerable.Empty<Task>();
        }
    }

    public static class TaskSchedulingExtensions
    {
        /// <summary>
        /// Starts the action on the given scheduler, e.g. <see cref="SyncContextTaskScheduler.GetCurrent"/>.
        /// </summary>
        public static Task StartNew(this TaskFactory factory, Action action, TaskScheduler scheduler)
        {
            return factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        /// <summary>
        /// Continues the task, when it has ended in any way, in the caller's context.
        /// </summary>
        public static Task ContinueInCurrentContext(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.None, SyncContextTaskScheduler.GetCurrent());
        }

        public static Task ContinueInCurrentContext<TResult>(this Task<TResult> task, Action<Task<TResult>> continuation)
        {
            return task.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.None, SyncContextTaskScheduler.GetCurrent());
        }
    }
}
