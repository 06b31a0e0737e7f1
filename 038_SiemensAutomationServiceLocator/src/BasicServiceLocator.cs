using System;
using System.IO;
using System.Reflection;

namespace Siemens.Automation.ServiceLocator
{
    /// <summary>
    /// Creates the implementation of an interface from its <see cref="ImplementedByAttribute"/>.
    /// </summary>
    public static class BasicServiceLocator
    {
        /// <summary>
        /// Finds the type the attribute names, in the named assembly if it can be loaded, else in
        /// the interface's own assembly (where several components are merged into one), and
        /// creates it with its parameterless constructor, public or not.
        /// </summary>
        public static T CreateInstance<T>() where T : class
        {
            Type contract = typeof(T);
            var attribute = (ImplementedByAttribute)Attribute.GetCustomAttribute(contract, typeof(ImplementedByAttribute));
            if (attribute == null)
            {
                throw new InvalidOperationException($"{contract.FullName} names no implementation (ImplementedBy).");
            }

            Type implementation = contract.Assembly.GetType(attribute.TypeName, false)
                                  ?? LoadAssembly(attribute.AssemblyName)?.GetType(attribute.TypeName, false);
            if (implementation == null || !contract.IsAssignableFrom(implementation))
            {
                throw new TypeLoadException($"Implementation {attribute.TypeName} of {contract.FullName} not found in {attribute.AssemblyName}.");
            }

            return (T)Activator.CreateInstance(implementation, nonPublic: true);
        }

        private static Assembly LoadAssembly(string assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (IOException)
            {
                return null;
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }
    }
}
