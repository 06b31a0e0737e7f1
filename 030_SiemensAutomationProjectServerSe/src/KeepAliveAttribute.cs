/*
 * Data-free marker attribute for methods, not inherited by overriding methods.
 */
using System;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class KeepAliveAttribute : Attribute
    {
    }
}
