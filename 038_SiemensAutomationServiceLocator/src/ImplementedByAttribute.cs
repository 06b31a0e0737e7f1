using System;

namespace Siemens.Automation.ServiceLocator
{
    /// <summary>
    /// Names the assembly and the full type name of the implementation of an interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class ImplementedByAttribute : Attribute
    {
        public ImplementedByAttribute(string assemblyName, string typeName)
        {
            AssemblyName = assemblyName;
            TypeName = typeName;
        }

        public string AssemblyName { get; }

        public string TypeName { get; }
    }
}
