using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

// ReSharper disable CheckNamespace

#region Usage attributes

namespace JetBrains.Annotations
{
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Class)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class XamlItemsControlAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Property)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class XamlItemBindingOfItemsControlAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspChildControlTypeAttribute : Attribute
    {
        internal AspChildControlTypeAttribute(string tagName, Type controlType)
        {
            TagName = tagName;
            ControlType = controlType;
        }

        internal string TagName { get; private set; }

        internal Type ControlType { get; private set; }
    }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspDataFieldAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspDataFieldsAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Property)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMethodPropertyAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspRequiredAttributeAttribute : Attribute
    {
        internal AspRequiredAttributeAttribute(string attribute)
        {
            Attribute = attribute;
        }

        internal string Attribute { get; private set; }
    }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Property)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspTypePropertyAttribute : Attribute
    {
        internal bool CreateConstructorReferences { get; private set; }

        internal AspTypePropertyAttribute(bool createConstructorReferences)
        {
            CreateConstructorReferences = createConstructorReferences;
        }
    }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorImportNamespaceAttribute : Attribute
    {
        internal RazorImportNamespaceAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorInjectionAttribute : Attribute
    {
        internal RazorInjectionAttribute(string type, string fieldName)
        {
            Type = type;
            FieldName = fieldName;
        }

        internal string Type { get; private set; }

        internal string FieldName { get; private set; }
    }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Method)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorHelperCommonAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Property)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorLayoutAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Method)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteLiteralMethodAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Method)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteMethodAttribute : Attribute
    { }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [AttributeUsage(AttributeTargets.Parameter)]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteMethodParameterAttribute : Attribute
    { }
}

#endregion

namespace JetBrains.Annotations
{
    /// <summary>
    /// Indicates the condition parameter of the assertion method. The mandatory argument of
    /// the attribute is the assertion type.
    /// </summary>
    /// <remarks>
    /// If the condition parameter is Boolean, it's treated as a usual boolean parameter by
    /// default. If the condition parameter is nullable Boolean, it's treated as a null-aware
    /// parameter: assertion to IS_TRUE will guarantee a not-null value afterwards.
    /// </remarks>
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// Indicates how method, constructor invocation or property access
    /// over collection type affects content of the collection
    /// </summary>
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    [Flags]
    internal enum CollectionAccessType
    {
        /// <summary>
        /// Method does not use or modify content of the collection
        /// </summary>
        None = 0,

        /// <summary>
        /// Method only reads content of the collection but does not modify it
        /// </summary>
        Read = 1,

        /// <summary>
        /// Method can change content of the collection but does not add new elements
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        /// Method can add new elements to the collection
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }

    /// <summary>
    /// Specify usage context of an element that is used implicitly
    /// </summary>
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    [Flags]
    internal enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Element is used externally</summary>
        Access = 1,
        /// <summary>Element is assigned in implicit way</summary>
        Assign = 2,
        /// <summary>Indicates implicit instantiation of a type with fixed constructor signature. I.e.: method creates object of marked type by itself; framework under the hood will instantiate object of marked type via specific constructor.</summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Indicates implicit instantiation of a type</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

/// <summary>
/// Specify what is considered to be used implicitly
/// </summary>
[GeneratedCode("JetBrains ReSharper", "9.0")]
    [Flags]
    internal enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        /// <summary>Members of entity marked with attribute are considered used</summary>
        Members = 2,
        /// <summary>Entity marked with attribute and all its members considered used</summary>
        WithMembers = Itself | Members
    }

    [AttributeUsage(AttributeTargets.All)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class NoReorder : Attribute { }
}
