using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    sealed class RazorWriteMethodAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    sealed class RazorWriteMethodParameterAttribute : Attribute
    {
    }

    /// <summary>
    ///   Specify what is considered to be used implicitly for marked
    ///   classes or methods.
    /// </summary>
    [Flags]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        /// <summary>Members of any kind.</summary>
        Members = 2,
        WithMembers = Itself | Members
    }

    /// <summary>
    ///   Specify what is considered to be used implicitly for marked
    ///   entry points.
    /// </summary>
    [Flags]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Reading field or property value.</summary>
        Access = 1,
        /// <summary>Assigning value to field or property.</summary>
        Assign = 2,
        /// <summary>Instantiated with fixed constructor signature.</summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Instantiated with unknown constructor signature.</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [AttributeUsage(AttributeTargets.All)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    sealed class NoReorder : Attribute
    {
    }

    [Flags]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = ModifyExistingContent | 4
    }

    [GeneratedCode("JetBrains ReSharper", "9.0")]
    enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
}
