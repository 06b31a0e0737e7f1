/*
 * Category strings of the kind passed as traceCategory to ILogger and ITraceIndividual.
 * TraceSystem and ProgramFlow equal the literals TraceMetaInfoReader logs under, and UserAction's
 * value is UserActions, with a trailing s.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;
    
    [InternalUse]
    public static class TraceCategoryDefinitions
    {
        public const string TraceSystem = @"TraceSystem";
        public const string CommandHandling = @"CommandHandling";
        public const string ProgramFlow = @"ProgramFlow";
        public const string ExceptionService = @"ExceptionService";
        public const string AssertionHandler = @"AssertionHandler";
        public const string Assertion = @"Assertion";
        public const string UserAction = @"UserActions";
        public const string EventDatabase = @"EventDatabase";
    }
}
