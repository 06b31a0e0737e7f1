/*
 * Two settable strings, AssemblyInfo and ClassName, for exception handler customization.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal interface ITraceExceptionHandlerCustomization
    {
        string AssemblyInfo { get; set; }
        string ClassName { get; set; }
    }
}
