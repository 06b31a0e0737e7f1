namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Manages all the ACP-XML-file elements.
    /// 
    /// NOTE: [FxCop] -> Static Holder Types Should Not Have Constructors (CA1053)
    /// 
    /// We don't define a private ctor because this would make no sense.
    /// </summary>
    internal static class TraceSettingFileElements
    {
        public const string RootNode = @"TraceSettings";
        public const string ModulesNode = @"Modules";
        public const string ModuleNode = @"Module";
        public const string HierarchyAttribute = @"Hierarchy";
        public const string TraceFilterLevelAttribute = @"TraceFilterLevel";
        public const string AssemblyAttribute = @"Assembly";

        /// <summary>
        /// Namespace of the settings root element. It is an identifier and is never resolved.
        /// </summary>
        public const string Namespace = @"http://www.siemens.com/Automation/2004/03/CommonTrace/TraceSettings";
    }
}
