/*
 * Wraps a HashSet and reports each successful Add and Remove as a single-item CollectionChanged
 * event. Adds and removes that change nothing return false and raise no event. Clear first passes
 * a copy of the old items through CollectionReset, then raises a Reset. Enumeration follows the
 * HashSet's order, so no index is given in the events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// An observable set: adding an item already present changes nothing and raises nothing.
    /// Clear raises <see cref="CollectionReset"/> with the removed items before the Reset
    /// notification, since a Reset carries no items.
    /// </summary>
    public class ObservableHashSet<T> : ICollection<T>, IReadOnlyCollection<T>, INotifyCollectionChanged
    {
        private readonly HashSet<T> m_Items = new HashSet<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<CollectionResetEventArgs<T>> CollectionReset;

        public int Count => m_Items.Count;

        bool ICollection<T>.IsReadOnly => false;

        public bool Add(T item)
        {
            if (!m_Items.Add(item))
            {
                return false;
            }

            // The single-item event arguments carry no index, which fits a set that has no
            // positions.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            return true;
        }

        /// <summary>
        /// ICollection&lt;T&gt;.Add returns void, so this explicit member forwards to the public
        /// Add and drops its bool result.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public bool Remove(T item)
        {
            if (!m_Items.Remove(item))
            {
                return false;
            }

            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
            return true;
        }

        public void Clear()
        {
            // The copy is taken before clearing; afterwards there would be nothing left to report.
            // Clearing an empty set still raises both events, with an empty list.
            var removed = m_Items.ToList();
            m_Items.Clear();
            // CollectionReset subscribers run before CollectionChanged subscribers see the Reset.
            CollectionReset?.Invoke(this, new CollectionResetEventArgs<T>(removed));
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item)
        {
            return m_Items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_Items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// The items a collection held before it was cleared.
    /// </summary>
    public class CollectionResetEventArgs<T> : EventArgs
    {
        public CollectionResetEventArgs(IReadOnlyList<T> removedItems)
        {
            // The list is stored as given, and Clear passes a new copy each time.
            RemovedItems = removedItems;
        }

        public IReadOnlyList<T> RemovedItems { get; }
    }
}
