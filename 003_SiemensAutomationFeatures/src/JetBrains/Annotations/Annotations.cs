using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace JetBrains.Annotations
{
    // ReSharper disable InheritdocConsiderUsage

    /// <summary>
    /// Indicates that the marked method writes output in Razor templates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteMethodAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates the parameter of a Razor write method that receives the written value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteMethodParameterAttribute : Attribute
    {
    }

    /// <summary>
    /// Prevents the Member Reordering feature from tossing members of the marked class.
    /// </summary>
    /// <remarks>
    /// The attribute must be mentioned in your member reordering patterns
    /// </remarks>
    [AttributeUsage(AttributeTargets.All)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class NoReorder : Attribute
    {
    }

    /// <summary>
    /// Indicates the condition parameter of the assertion method.
    /// </summary>
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal enum AssertionConditionType
    {
        /// <summary>Indicates that the marked parameter should be evaluated to true</summary>
        IS_TRUE = 0,

        /// <summary>Indicates that the marked parameter should be evaluated to false</summary>
        IS_FALSE = 1,

        /// <summary>Indicates that the marked parameter should be evaluated to null value</summary>
        IS_NULL = 2,

        /// <summary>Indicates that the marked parameter should be evaluated to not null value</summary>
        IS_NOT_NULL = 3
    }

    /// <summary>
    /// Specifies the kind of access to a collection.
    /// </summary>
    [Flags]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal enum CollectionAccessType
    {
        /// <summary>None value encompassing both read and modify access means no restriction</summary>
        None = 0,

        /// <summary>Specifies that it is possible to read elements available in a collection, for example check if the collection contains one or more particular values</summary>
        Read = 1,

        /// <summary>Specifies that it is possible to change elements in the collection, for example by calling Add/Delete APIs to add, remove or replace certain values
        /// This doesn't mean that the collection itself is changed.</summary>
        ModifyExistingContent = 2,

        /// <summary>Specifies that it is possible to change the collection itself, for example assign it a new value to point the member to another collection instance</summary>
        UpdatedContent = 6
    }

    /// <summary>
    /// Specifies usage kind for symbols annotated by <see cref="UsedImplicitlyAttribute"/> or <see cref="MeansImplicitUseAttribute"/>
    /// </summary>
    [Flags]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>Default value, "symbol is accessed"</summary>
        Default = ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,

        /// <summary>Only entity marked with attribute considered used</summary>
        Access = 1,

        /// <summary>Indicates implicit assignment to a member</summary>
        Assign = 2,

        /// <summary>Indicates implicit instantiation of a type with fixed constructor signature (i.e. attribute constructor or any other constructor without arguments or with default values)</summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>Indicates implicit instantiation of a type, specific usage type is not specified</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specifies the details of implicitly used symbol when it is marked by 
    /// <see cref="MeansImplicitUseAttribute"/>.
    /// </summary>
    [Flags]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal enum ImplicitUseTargetFlags
    {
        /// <summary>Specifies that target itself is marked with an attribute</summary>
        Default = Itself,

        /// <summary>Specifies that target itself is marked with an attribute</summary>
        Itself = 1,

        /// <summary>Specifies that target members are marked with an attribute</summary>
        Members = 2,

        /// <summary>Specifies that target itself is marked with an attribute and its members are marked with an attribute</summary>
        WithMembers = Itself | Members
    }

    // ReSharper restore InheritdocConsiderUsage
}
