/*
 * Exercises the view-model library the administration view-models rely on: a property change
 * cascading to the properties declared dependent on it, and a lazily built command whose
 * CanExecute is re-queried only for watched properties. It also covers an observable dictionary
 * keyed by a selector and an observable hash set that reports what a clear removed. Finally, a
 * task continuation is posted back to the caller's synchronization context. The nested Node and
 * Item types are minimal fixtures, and most tests record raised events in a list and compare it
 * with the expected sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Siemens.Automation.UI.Common.ViewModel;
using Xunit;

namespace Siemens.Automation.Tests.ViewModels
{
    /// <summary>
    /// The rules of the view-model library (040) that the administration view-models rest on.
    /// </summary>
    public class ViewModelLibraryTests
    {
        /// <summary>
        /// Fixture whose computed properties chain through DependsOn: State depends on IsBusy and
        /// Other, and IsBusy depends on Count.
        /// </summary>
        private sealed class Node : NotifyObject
        {
            private int m_Count;
            private string m_Other;

            public int Count
            {
                get { return m_Count; }
                // UpdateProperty raises nothing when the stored value is already equal, as the
                // first test asserts.
                set { UpdateProperty(ref m_Count, value); }
            }

            public string Other
            {
                get { return m_Other; }
                set { UpdateProperty(ref m_Other, value); }
            }

            [DependsOn(nameof(Count))]
            public bool IsBusy => Count > 0;

            /// <summary>
            /// Because IsBusy itself depends on Count, a change of Count reaches State in two
            /// steps.
            /// </summary>
            [DependsOn(nameof(IsBusy), nameof(Other))]
            public string State => IsBusy ? "busy" : Other;
        }

        [Fact]
        public void ChangedPropertyNotifiesItsDependentsTransitivelyAndAnUnchangedValueNothing()
        {
            var node = new Node();
            var raised = new List<string>();
            node.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            node.Count = 1;
            // Count going 0 to 1 reports Count first, then IsBusy, then State, in dependency
            // order.
            Assert.Equal(new[] { "Count", "IsBusy", "State" }, raised);

            raised.Clear();
            // Count is already 1 and Other is already null by default, so both assignments are
            // no-ops.
            node.Count = 1;
            node.Other = null;
            Assert.Empty(raised);
        }

        [Fact]
        public void LazyCommandRequeriesCanExecuteOnlyForItsWatchedPropertiesAndRunsOnlyWhenAllowed()
        {
            var node = new Node();
            int executed = 0;
            // The arguments are the action, the CanExecute test, the object to watch and the
            // property names to watch; the command is created when Value is read.
            var lazy = RelayCommand.Lazy(() => executed++, () => node.IsBusy, node, nameof(Node.IsBusy));
            var command = lazy.Value;
            int requeried = 0;
            command.CanExecuteChanged += (s, e) => requeried++;

            // Count is 0, so IsBusy is false and the action is skipped.
            command.ExecuteConditionally();
            Assert.Equal(0, executed);

            node.Other = "x";
            // Other changes State but is not watched, so CanExecuteChanged stays silent.
            Assert.Equal(0, requeried);

            node.Count = 2;
            // Setting Count changes IsBusy through DependsOn, which gives exactly one requery.
            Assert.Equal(1, requeried);
            Assert.True(command.CanExecute(null));
            command.ExecuteConditionally();
            Assert.Equal(1, executed);
        }

        private sealed class Item
        {
            public Item(int id) { Id = id; }
            public int Id { get; }
        }

        [Fact]
        public void ObservableDictionaryKeepsItsKeysWithTheListAndRaisesTheListEvents()
        {
            // Each item's key is taken from its Id.
            var dictionary = new ObservableDictionary<int, Item>(item => item.Id);
            var actions = new List<string>();
            dictionary.CollectionChanged += (s, e) => actions.Add(e.Action.ToString());
            var seven = new Item(7);

            dictionary.Add(seven);
            dictionary.Add(new Item(8));
            Assert.Same(seven, dictionary[7]);
            // A second item with key 7 is refused with an exception.
            Assert.Throws<ArgumentException>(() => dictionary.Add(new Item(7)));

            Assert.True(dictionary.RemoveByKey(7));
            Assert.False(dictionary.ContainsKey(7));
            // Removing a key that is no longer present returns false instead of throwing.
            Assert.False(dictionary.RemoveByKey(7));

            dictionary.Clear();
            Assert.False(dictionary.ContainsKey(8));
            dictionary.Add(new Item(8));
            // Clear is reported as one Reset rather than as a Remove for each item.
            Assert.Equal(new[] { "Add", "Add", "Remove", "Reset", "Add" }, actions);
        }

        [Fact]
        public void ObservableHashSetIgnoresADuplicateAndReportsTheItemsAClearRemoved()
        {
            var set = new ObservableHashSet<string>();
            var actions = new List<string>();
            IReadOnlyList<string> removed = null;
            set.CollectionChanged += (s, e) => actions.Add(e.Action.ToString());
            // CollectionReset carries the items the clear took out, here "a" and "b" in the order
            // they were added.
            set.CollectionReset += (s, e) => removed = e.RemovedItems;

            Assert.True(set.Add("a"));
            // The duplicate returns false and raises no event, so only two Adds are recorded.
            Assert.False(set.Add("a"));
            set.Add("b");
            set.Clear();

            Assert.Equal(new[] { "Add", "Add", "Reset" }, actions);
            Assert.Equal(new[] { "a", "b" }, removed);
            Assert.Equal(0, set.Count);
        }

        [Fact]
        public void ContinuationRunsInTheCallersContext()
        {
            using (var context = new QueueSynchronizationContext())
            {
                var testThread = Thread.CurrentThread;
                Thread workerThread = null;
                Thread continuationThread = null;
                SynchronizationContext continuationContext = null;

                // The context current at this call is the queue, so the continuation is posted
                // there rather than run on the worker thread.
                var continuation = Task.Run(() => workerThread = Thread.CurrentThread).ContinueInCurrentContext(t =>
                {
                    continuationThread = Thread.CurrentThread;
                    continuationContext = SynchronizationContext.Current;
                });

                // Pumping the queue on the test thread is what runs the continuation, which is why
                // it sees the test thread and the queue as its context.
                Assert.True(context.RunOne());
                Assert.True(continuation.Wait(10000));
                Assert.NotSame(testThread, workerThread);
                Assert.Same(testThread, continuationThread);
                Assert.Same(context, continuationContext);
            }
        }
    }
}
