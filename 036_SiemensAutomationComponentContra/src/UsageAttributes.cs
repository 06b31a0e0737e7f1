using System;

namespace Siemens.Automation.ComponentContracts
{
    /// <summary>
    /// Marks a type or member as meant for use outside its component.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class PublicUseAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a type or member as public for technical reasons only, meant for use inside its component.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class InternalUseAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a type as meant to be implemented outside its component.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class PublicImplementsAttribute : Attribute
    {
    }
}

namespace TypeForwarder.ComponentContracts
{
    /// <summary>The <see cref="Siemens.Automation.ComponentContracts.PublicUseAttribute"/> under its forwarded name.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class PublicUseAttribute : Siemens.Automation.ComponentContracts.PublicUseAttribute
    {
    }

    /// <summary>The <see cref="Siemens.Automation.ComponentContracts.InternalUseAttribute"/> under its forwarded name.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class InternalUseAttribute : Siemens.Automation.ComponentContracts.InternalUseAttribute
    {
    }

    /// <summary>The <see cref="Siemens.Automation.ComponentContracts.PublicImplementsAttribute"/> under its forwarded name.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class PublicImplementsAttribute : Siemens.Automation.ComponentContracts.PublicImplementsAttribute
    {
    }
}
