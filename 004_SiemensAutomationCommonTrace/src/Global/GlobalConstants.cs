namespace Siemens.Automation.CommonTrace.Global
{
    using System.Globalization;
    using Siemens.Automation.ComponentContracts;

    //--------------------------------------------------------------------------------

    /// <summary>
    /// The CommonTrace globally relevant constants.
    /// </summary>
    [InternalUse]
    public static class GlobalConstants
    {
        /// <summary>
        /// The resource name of the event source to be used by CommonTrace for writing messages into the windows event log. 
        /// </summary>
        public const string CommonTraceEventLogSourceName = "Siemens Automation Common Trace V11";

        /// <summary>
        /// The event category to be used for trace events that are related to CommonTrace and will be written into module <b>Automation-CommonTrace-IntegrationDotNet.dll</b>.
        /// </summary>
        public const short CommonTraceEventCategory = 42;

        /// <summary>
        /// The event category to be used for trace events that are related to the <b>TraceViewer</b> and will be written into module <b>Automation-TraceViewer.exe</b>.
        /// </summary>
        public const short CommonTraceEventCategoryTraceViewer = 43;

        /// <summary>
        /// The event category to be used for trace events that are related to the trace TracePanel.
        /// </summary>
        public const short CommonTraceEventCategoryControlPanel = 44;

        /// <summary>
        /// The event category to be used for CommonTrace EventLogWrapper messages.
        /// </summary>
        public const short CommonTraceEventCategoryEventLogWrapper = 45;

        /// <summary>
        /// The event category to be used for TraceConverterPE messages.
        /// </summary>
        public const short CommonTraceEventCategoryTraceConverterPE = 46;

        /// <summary>
        /// The event category to be used for TraceEngineWrapper messages.
        /// </summary>
        public const short CommonTraceEventCategoryTraceEngineWrapper = 47;

        /// <summary>
        /// The ID of the event that will be emitted whenever a CommonTrace mockup is being instantiated for TroubleShooting reasons.
        /// </summary>
        public const int CommonTraceEventLogEventIDUseOfTraceMockup = 1;

        /// <summary>
        /// Path to the CommonTrace configuration files.
        /// </summary>
        public const string CommonTraceConfigurationFileDirectory = @"meta\trace";

        /// <summary>
        /// The Name of the subdirectory containing the decode information files.
        /// </summary>
        public const string CommonTraceDecodeInformationDirectory = "DecodeInformation";

        /// <summary>
        /// The Name of the subdirectory containing the settings files.
        /// </summary>
        public const string CommonTraceSettingsDirectory = "Settings";

        /// <summary>
        /// The Name of the subdirectory containing the translation tables.
        /// </summary>
        public const string CommonTraceTranslationTablesDirectory = "TranslationTables";

        /// <summary>
        /// The path to the deployment directory relative to the meta\element base directory.
        /// </summary>
        public const string CommonTraceDeploymentDirectory = @"..\meta\Global\";

        /// <summary>
        /// The name of the CommonTrace relevant deployment file.
        /// </summary>
        public const string CommonTraceDeploymentFile = "Automation-Trace-DeploymentIdentifier.xml";

        /// <summary>
        /// The name of the trace engine global settings file.
        /// </summary>
        public const string GlobalTraceEngineSettingFile = "Automation-CommonServices-GlobalTraceEngineSettings.xml";

        /// <summary>
        /// The name of the CommonTrace settings file.
        /// </summary>
        public const string CommonTraceSettingFile = "Automation-CommonTrace-IntegrationDotNet-Settings.xml";

        /// <summary>
        /// The name of the CommonTrace meta info file.
        /// </summary>
        public const string CommonTraceMetaInfoFile = "Automation-CommonTrace-IntegrationDotNet-MetaInfo.xml";

        /// <summary>
        /// The name of the Trace meta info file schema file.
        /// </summary>
        public const string TraceMetaInfoFileSchema = "Automation-CommonTrace-TraceMetaInfo-v1.0.xsd";

        /// <summary>
        /// The resource string identifies the output file path entry within the deployment file.
        /// </summary>
        public const string OwnAppDataDecodePath = "Own_AppData_DecodePath";

        /// <summary>
        /// The resource string identifies the output file path entry within the deployment file.
        /// </summary>
        public const string OwnAppDataSettingsPath = "Own_AppData_SettingsPath";

        /// <summary>
        /// The resource string identifies the data I path entry within the deployment file.
        /// </summary>
        public const string OwnRelativeDataSettingsPath = "Own_Rel_MetaSettingsPath";

        /// <summary>
        /// The resource string identifies the bin path entry within the deployment file related to the trace engine.
        /// </summary>
        public const string TraceEngineBinPath = "TraceEngine_BinPath";

        /// <summary>
        /// The resource string identifies the output file path entry within the deployment file.
        /// </summary>
        public const string TraceEngine_AppData_BinaryTracesFiles = "TraceEngine_AppData_BinaryTracesFiles";

        /// <summary>
        /// The trace engine physical file name.
        /// </summary>
        public const string TraceEngineProgFile = "S7TraceEngine64X.dll";

        /// <summary>
        /// The default trace engine format provider.
        /// </summary>
        public static readonly CultureInfo DefaultFormatProvider = new CultureInfo("en-US", false);

        /// <summary>
        /// The elements and attributes of the trace settings file, under the names the settings reader uses.
        /// </summary>
        public const string TraceFileRootNode = TraceIntegrationDotNet.TraceSettingFileElements.RootNode;
        public const string TraceFileModulesNode = TraceIntegrationDotNet.TraceSettingFileElements.ModulesNode;
        public const string TraceFileModuleNode = TraceIntegrationDotNet.TraceSettingFileElements.ModuleNode;
        public const string TraceFileModuleHierarchyAttrib = TraceIntegrationDotNet.TraceSettingFileElements.HierarchyAttribute;
        public const string TraceFileModuleTraceFilterLevelAttrib = TraceIntegrationDotNet.TraceSettingFileElements.TraceFilterLevelAttribute;
        public const string TraceFileModuleAssemblyAttrib = TraceIntegrationDotNet.TraceSettingFileElements.AssemblyAttribute;
        public const string TraceFileNamespace = TraceIntegrationDotNet.TraceSettingFileElements.Namespace;
    }
}
