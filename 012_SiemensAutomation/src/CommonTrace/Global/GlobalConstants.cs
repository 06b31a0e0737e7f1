using System.Globalization;

// ReSharper disable CheckNamespace

#pragma warning disable 1591

namespace Siemens.Automation.CommonTrace.Global
{
  /// <summary>
  /// Class containing global constants of the trace integration.
  /// </summary>
  public static class GlobalConstants
  {
    /// <summary>
    /// Gets the Source Name of the EventLog entry of the Common Trace.
    /// </summary>
    /// <value>Gets the Source Name of the EventLog entry of the Common Trace.</value>
    public const string CommonTraceEventLogSourceName = "Siemens Automation Common Trace";

    /// <summary>
    /// Gets the used EventLog Category of the general trace functions.
    /// </summary>
    /// <value>Gets the used EventLog Category of the general trace functions.</value>
    public const short CommonTraceEventCategory = 42;

    /// <summary>
    /// Gets the used EventLog Category of TraceViewer.
    /// </summary>
    /// <value>Gets the used EventLog Category of TraceViewer.</value>
    public const short CommonTraceEventCategoryTraceViewer = 43;

    /// <summary>
    /// Gets the used EventLog Category of ControlPanel.
    /// </summary>
    /// <value>Gets the used EventLog Category of ControlPanel.</value>
    public const short CommonTraceEventCategoryControlPanel = 44;

    /// <summary>
    /// Gets the used EventLog Category of EventLogWrapper.
    /// </summary>
    /// <value>Gets the used EventLog Category of EventLogWrapper.</value>
    public const short CommonTraceEventCategoryEventLogWrapper = 45;

    /// <summary>
    /// Gets the used EventLog Category of TraceConverterPE.
    /// </summary>
    /// <value>Gets the used EventLog Category of TraceConverterPE.</value>
    public const short CommonTraceEventCategoryTraceConverterPE = 46;

    /// <summary>
    /// Gets the used EventLog Category of TraceEngineWrapper.
    /// </summary>
    /// <value>Gets the used EventLog Category of TraceEngineWrapper.</value>
    public const short CommonTraceEventCategoryTraceEngineWrapper = 47;

    /// <summary>
    /// Gets the used EventLog Event Id of EventLogEntries indicating the use of TraceMockup.
    /// </summary>
    /// <value>Gets the used EventLog Event Id of EventLogEntries indicating the use of TraceMockup.</value>
    public const int CommonTraceEventLogEventIDUseOfTraceMockup = 1;

    /// <summary>
    /// Gets the folder (path) of the configuration files concerning the trace integration.
    /// </summary>
    /// <value>Gets the folder (path) of the configuration files concerning the trace integration.</value>
    public const string CommonTraceConfigurationFileDirectory = @"meta\trace";

    /// <summary>
    /// Gets the folder (path) of the decode files concerning the trace integration.
    /// </summary>
    /// <value>Gets the folder (path) of the decode files concerning the trace integration.</value>
    public const string CommonTraceDecodeInformationDirectory = "DecodeInformation";

    /// <summary>
    /// Gets the folder (path) of the settings files concerning the trace integration.
    /// </summary>
    /// <value>Gets the folder (path) of the settings files concerning the trace integration.</value>
    public const string CommonTraceSettingsDirectory = "Settings";

    /// <summary>
    /// Gets the folder (path) of the translation tables concerning the trace integration.
    /// </summary>
    /// <value>Gets the folder (path) of the translation tables concerning the trace integration.</value>
    public const string CommonTraceTranslationTablesDirectory = "TranslationTables";

    /// <summary>
    /// Gets the path to the deployment xml file of the trace integration.
    /// </summary>
    /// <value>Gets the path to the deployment xml file of the trace integration.</value>
    public const string CommonTraceDeploymentDirectory = @"..\meta\Global\";

    /// <summary>
    /// Gets the name of the deployment xml file of the trace integration.
    /// </summary>
    /// <value>Gets the name of the deployment xml file of the trace integration.</value>
    public const string CommonTraceDeploymentFile = "Automation-Trace-DeploymentIdentifier.xml";

    /// <summary>
    /// Gets the file name of the GlobalTraceEngine settings configuration file.
    /// </summary>
    /// <value>Gets the file name of the GlobalTraceEngine settings configuration file.</value>
    public const string GlobalTraceEngineSettingFile = "Automation-CommonServices-GlobalTraceEngineSettings.xml";

    /// <summary>
    /// Gets the file name of the settings file for the trace integration.
    /// </summary>
    /// <value>Gets the file name of the settings file for the trace integration.</value>
    public const string CommonTraceSettingFile = "Automation-CommonTrace-IntegrationDotNet-Settings.xml";

    /// <summary>
    /// Gets the file name of the meta info file for the trace integration.
    /// </summary>
    /// <value>Gets the file name of the meta info file for the trace integration.</value>
    public const string CommonTraceMetaInfoFile = "Automation-CommonTrace-IntegrationDotNet-MetaInfo.xml";

    /// <summary>
    /// Gets the file name of the trace integration's metainfo schema.
    /// </summary>
    /// <value>Gets the file name of the trace integration's metainfo schema.</value>
    public const string TraceMetaInfoFileSchema = "Automation-CommonTrace-TraceMetaInfo-v1.0.xsd";

    /// <summary>
    /// Gets the label identifying the decoding path for user data .
    /// </summary>
    /// <value>Gets the label identifying the decoding path for user data .</value>
    public const string OwnAppDataDecodePath = "Own_AppData_DecodePath";

    /// <summary>
    /// Gets the label identifying the settings path for user data.
    /// </summary>
    /// <value>Gets the label identifying the settings path for user data.</value>
    public const string OwnAppDataSettingsPath = "Own_AppData_SettingsPath";

    /// <summary>
    /// Gets the label identifying the settings path for meta data.
    /// </summary>
    /// <value>Gets the label identifying the settings path for meta data.</value>
    public const string OwnRelativeDataSettingsPath = "Own_Rel_MetaSettingsPath";

    /// <summary>
    /// Gets the label identifying the TraceEngine binary path.
    /// </summary>
    /// <value>Gets the label identifying the TraceEngine binary path.</value>
    public const string TraceEngineBinPath = "TraceEngine_BinPath";

    /// <summary>
    /// Gets the label identifying the TraceEngine binary trace files.
    /// </summary>
    /// <value>Gets the label identifying the TraceEngine binary trace files.</value>
    public const string TraceEngine_AppData_BinaryTracesFiles = "TraceEngine_AppData_BinaryTracesFiles";

    /// <summary>
    /// Gets the file name for the trace engine.
    /// </summary>
    /// <value>Gets the file name for the trace engine.</value>
    public const string TraceEngineProgFile = "S7TraceEngineX.dll";

    /// <summary>
    /// Default formatting properties to use.
    /// </summary>
    public static readonly CultureInfo DefaultFormatProvider = new CultureInfo("en-US", false);
  }
}
#pragma warning restore 1591
