using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
// ReSharper disable CheckNamespace
// ReSharper disable UnusedMember.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace
namespace JetBrains.Annotations
{
		/// <summary>
		///     Specify the details of an implicitly used symbol
		/// </summary>
		[Flags]
		[GeneratedCode("JetBrains ReSharper", "9.0")]
		internal enum ImplicitUseKindFlags
		{
			Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
			/// <summary>Only entity marked with attribute considered used</summary>
			Access = 1,
			/// <summary>Indicates implicit assignment to a member</summary>
			Assign = 2,
			/// <summary>
			///     Indicates implicit instantiation of a type with fixed constructor signature.
			///     That means any unused constructor parameters won't be reported as such.
			/// </summary>
			InstantiatedWithFixedConstructorSignature = 4,
			/// <summary>Indicates implicit instantiation of a type</summary>
			InstantiatedNoFixedConstructorSignature = 8,
		}

		/// <summary>
		///     Specify what is considered used implicitly
		/// </summary>
		[Flags]
		[GeneratedCode("JetBrains ReSharper", "9.0")]
		internal enum ImplicitUseTargetFlags
		{
			Default = Itself,
			Itself = 1,
			/// <summary>Members of entity marked with attribute are considered used</summary>
			Members = 2,
			/// <summary>Entity marked with attribute and all its members considered used</summary>
			WithMembers = Itself | Members,
		}

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorImportNamespaceAttribute : Attribute
    {
        internal RazorImportNamespaceAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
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

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorHelperCommonAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorLayoutAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteLiteralMethodAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteMethodAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class RazorWriteMethodParameterAttribute : Attribute
    {
    }

		[AttributeUsage(AttributeTargets.All)]
		[Conditional("JETBRAINS_ANNOTATIONS")]
		[GeneratedCode("JetBrains ReSharper", "9.0")]
		internal sealed class NoReorder : Attribute
		{
		}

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
			IS_NOT_NULL = 3,
		}

		/// <summary>
		///     Specify what is considered to be a collection access
		/// </summary>
		[Flags]
		[GeneratedCode("JetBrains ReSharper", "9.0")]
		internal enum CollectionAccessType
		{
			/// <summary>Method does not use or modify content of the collection</summary>
			None = 0x0,
			/// <summary>Method only reads content of the collection but does not modify it</summary>
			Read = 0x1,
			/// <summary>Method can change content of the collection but does not add new elements</summary>
			ModifyExistingContent = 0x2,
			/// <summary>Method can add new elements to the collection</summary>
			UpdatedContent = ModifyExistingContent | 0x4
		}
}
