/*
 * Raises property change notifications for a view-model and extends each one to the properties
 * declared, through DependsOnAttribute, to be computed from the changed property. UpdateProperty
 * stores a value and calls OnPropertyChanged only when the value really differs. OnPropertyChanged
 * raises the event for the name and then for each of its dependents. FindDependents finds the
 * dependents of each runtime type once by reflection, and they are kept in a static map shared by
 * all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// Base of the view-models: raises PropertyChanged for a property and for every property that
    /// names it, directly or through others, in a <see cref="DependsOnAttribute"/>.
    /// </summary>
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by the runtime type, so subclasses with different attributes get separate maps.
        /// GetOrAdd may run FindDependents more than once under a race, but it keeps one result per
        /// type.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, IDictionary<string, string[]>> s_Dependents
            = new ConcurrentDictionary<Type, IDictionary<string, string[]>>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and notifies when it differs from the field; returns whether it did.
        /// </summary>
        protected bool UpdateProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The local copy keeps the null check and every call below on the same delegate, even
            // if subscribers change meanwhile.
            var handler = PropertyChanged;
            // With no subscribers, the reflection scan and the cache lookup are skipped
            // altogether.
            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));

            string[] dependents;
            // A null name has no dependents added, and a name that no attribute mentions finds no
            // entry.
            if (propertyName != null && s_Dependents.GetOrAdd(GetType(), FindDependents).TryGetValue(propertyName, out dependents))
            {
                foreach (var dependent in dependents)
                {
                    handler(this, new PropertyChangedEventArgs(dependent));
                }
            }
        }

        /// <summary>
        /// For each property name, the properties that depend on it, transitively, each once.
        /// </summary>
        private static IDictionary<string, string[]> FindDependents(Type type)
        {
            var direct = new Dictionary<string, List<string>>();
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Inherited attributes are read too, and one property may carry several
                // attributes.
                foreach (DependsOnAttribute attribute in Attribute.GetCustomAttributes(property, typeof(DependsOnAttribute), true))
                {
                    foreach (var source in attribute.PropertyNames)
                    {
                        List<string> list;
                        if (!direct.TryGetValue(source, out list))
                        {
                            direct[source] = list = new List<string>();
                        }
                        list.Add(property.Name);
                    }
                }
            }

            // With C depending on B and B on A, direct maps A to [B] and B to [C]. For source A
            // the queue yields B, then C, so A gets [B, C], and a change of A raises A, then B,
            // then C.
            var result = new Dictionary<string, string[]>();
            foreach (var source in direct.Keys)
            {
                var found = new List<string>();
                var pending = new Queue<string>(direct[source]);
                while (pending.Count > 0)
                {
                    var name = pending.Dequeue();
                    // Skipping the source and names already found ends cycles. With A depending on
                    // B and B on A, the dependents of A are just [B].
                    if (name == source || found.Contains(name))
                    {
                        continue;
                    }
                    found.Add(name);
                    List<string> next;
                    if (direct.TryGetValue(name, out next))
                    {
                        next.ForEach(pending.Enqueue);
                    }
                }
                result[source] = found.ToArray();
            }
            return result;
        }
    }
}
