/*
 * Keeps an observable list of values and, beside it, a key index. Every insert, replace, remove
 * and clear updates the index before the base list changes and raises its notifications. The key
 * comes from the selector given at construction. A value's key must stay the same while the value
 * is in the collection, or removals will not drop the index entry under the right key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// An observable list of values that also finds each value by the key its selector gives. A
    /// value whose key is already present is refused with an ArgumentException.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : ObservableCollection<TValue>
    {
        private readonly Func<TValue, TKey> m_KeySelector;
        private readonly Dictionary<TKey, TValue> m_Index = new Dictionary<TKey, TValue>();

        public ObservableDictionary(Func<TValue, TKey> keySelector)
        {
            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            m_KeySelector = keySelector;
        }

        public TValue this[TKey key] => m_Index[key];

        public bool ContainsKey(TKey key)
        {
            return m_Index.ContainsKey(key);
        }

        public bool RemoveByKey(TKey key)
        {
            TValue value;
            // Remove finds the value by equality in the list, and its RemoveItem then drops the
            // key. A missing key returns false without touching the list.
            return m_Index.TryGetValue(key, out value) && Remove(value);
        }

        protected override void InsertItem(int index, TValue item)
        {
            // Dictionary.Add throws on a duplicate key before the base list is touched, so a
            // refused value leaves both the index and the list unchanged.
            m_Index.Add(m_KeySelector(item), item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, TValue item)
        {
            var key = m_KeySelector(item);
            var oldKey = m_KeySelector(Items[index]);
            // Replacing an item with one of the same key is allowed; a key held by a different
            // item is refused before anything changes.
            if (!EqualityComparer<TKey>.Default.Equals(key, oldKey) && m_Index.ContainsKey(key))
            {
                throw new ArgumentException("An item with the same key has already been added.", nameof(item));
            }

            m_Index.Remove(oldKey);
            m_Index[key] = item;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            m_Index.Remove(m_KeySelector(Items[index]));
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            m_Index.Clear();
            base.ClearItems();
        }
    }
}
