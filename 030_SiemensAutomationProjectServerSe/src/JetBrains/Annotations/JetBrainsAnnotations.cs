using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class CanBeNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class NotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Delegate)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class StringFormatMethodAttribute : Attribute
    {
        internal StringFormatMethodAttribute(string formatParameterName) { FormatParameterName = formatParameterName; }
        internal string FormatParameterName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class ValueProviderAttribute : Attribute
    {
        internal ValueProviderAttribute(string name) {Name = name; }
        internal string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class InvokerParameterNameAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class ContractAnnotationAttribute : Attribute
    {
        internal ContractAnnotationAttribute(string contract) : this(contract, false)
        {
        }

        internal ContractAnnotationAttribute(string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        internal string Contract { get; private set; }
        internal bool ForceFullStates { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class LocalizationRequiredAttribute : Attribute
    {
        internal LocalizationRequiredAttribute() : this(true)
        {
        }

        internal LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }
        internal bool Required { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class CannotApplyEqualityOperatorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class BaseTypeRequiredAttribute : Attribute
    {
        internal BaseTypeRequiredAttribute(Type baseType) {  BaseType = baseType; }
        internal Type BaseType { get; private set; }
    }

    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class PublicAPIAttribute : Attribute
    {
        internal PublicAPIAttribute()
        {
        }

        internal PublicAPIAttribute(string comment)
        {
            Comment = comment;
        }

        internal string Comment { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class InstantHandleAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class PureAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal class PathReferenceAttribute : Attribute
    {
        internal PathReferenceAttribute()
        {
        }
        internal PathReferenceAttribute(string basePath)
        {
            BasePath = basePath;
        }

        internal string BasePath { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        internal AspMvcAreaMasterLocationFormatAttribute(string format)
        {
            Format = format;
        }
        internal string Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        internal AspMvcAreaPartialViewLocationFormatAttribute(string format)
        {
            Format = format;
        }
        internal string Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        internal AspMvcAreaViewLocationFormatAttribute(string format)
        {
            Format = format;
        }
        internal string Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        internal AspMvcMasterLocationFormatAttribute(string format)
        {
            Format = format;
        }
        internal string Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        internal AspMvcPartialViewLocationFormatAttribute(string format)
        {
            Format = format;
        }
        internal string Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        internal AspMvcViewLocationFormatAttribute(string format)
        {
            Format = format;
        }
        internal string Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcActionAttribute : Attribute
    {
        internal AspMvcActionAttribute()
        {
        }

        internal AspMvcActionAttribute(string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        internal string AnonymousProperty { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcControllerAttribute : Attribute
    {
        internal AspMvcControllerAttribute()
        {
        }

        internal AspMvcControllerAttribute(string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        internal string AnonymousProperty { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcMasterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    [GeneratedCode("JetBrains ReSharper", "9.0")]
    internal sealed class AspMvcModelTypeAttribute : Attribute
    {
    }
}
