using System;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// Marks a property whose value is computed from the named properties of the same object:
    /// <see cref="NotifyObject"/> raises PropertyChanged for it whenever one of them changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(params string[] propertyNames)
        {
            PropertyNames = propertyNames ?? new string[0];
        }

        public string[] PropertyNames { get; }
    }
}
