// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// Values handed to constructors in place of resolved dependencies.
using System;
using System.Reflection;
using Ninject.Activation;

namespace Ninject.Parameters
{
    /// <summary>A value supplied for a constructor parameter instead of resolving it.</summary>
    public interface IParameter
    {
        string Name { get; }

        bool AppliesTo(ParameterInfo target);

        object GetValue(IContext context);
    }

    /// <summary>Supplies the value of the constructor parameter with the given name.</summary>
    public class ConstructorArgument : IParameter
    {
        private readonly object m_Value;

        public ConstructorArgument(string name, object value)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            m_Value = value;
        }

        public string Name { get; }

        public bool AppliesTo(ParameterInfo target)
        {
            return target.Name == Name;
        }

        public object GetValue(IContext context)
        {
            return m_Value;
        }
    }

    /// <summary>Supplies the value of every constructor parameter of exactly the given type.</summary>
    public class TypeMatchingConstructorArgument : IParameter
    {
        private readonly Type m_Type;
        private readonly object m_Value;

        public TypeMatchingConstructorArgument(Type type, object value)
        {
            m_Type = type ?? throw new ArgumentNullException(nameof(type));
            m_Value = value;
        }

        public string Name => m_Type.Name;

        public bool AppliesTo(ParameterInfo target)
        {
            return target.ParameterType == m_Type;
        }

        public object GetValue(IContext context)
        {
            return m_Value;
        }
    }
}
