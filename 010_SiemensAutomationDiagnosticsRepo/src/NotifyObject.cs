using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Siemens.Automation.Diagnostics.Report.Viewer
{
    /// <summary>
    /// Base of the viewer's view models and settings: raises PropertyChanged for a property given
    /// by name or by an expression such as <c>() => Name</c>.
    /// </summary>
    public class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetPropertyName(property));
        }

        /// <summary>
        /// Stores the value and notifies when it differs from the field; returns whether it changed.
        /// </summary>
        protected bool UpdateProperty<T>(ref T field, T value, Expression<Func<T>> property)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(property);
            return true;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            MemberExpression member = property.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property, as in () => Name.", nameof(property));
            }

            return member.Member.Name;
        }
    }
}
