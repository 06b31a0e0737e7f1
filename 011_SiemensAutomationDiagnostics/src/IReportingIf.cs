using System;

namespace Siemens.Automation.Diagnostics
{
    #region ReportingPhase

    public enum ReportingPhase
    {
        /// <summary>
        /// Merge is 0, so an event argument whose ReportingPhase is never set reports Merge rather
        /// than Unknown.
        /// </summary>
        Merge = 0,
        Collect,
        Preprocess,
        Send,
        Postprocess,
        Report,
        Unknown,
    }
    #endregion // ReportingPhase

    #region ReportingPhaseStartedEventArgs

    /// <summary>
    /// This class contains all parameters of a report phase started event.
    /// </summary>
    public class ReportingPhaseStartedEventArgs : EventArgs
    {
        public ReportingPhase ReportingPhase { get; set; }

    }
    #endregion // ReportingPhaseStartedEventArgs

    #region ReportingPhaseFinishedEventArgs

    /// <summary>
    /// This class contains all parameters of a reporting phase finished event.
    /// </summary>
    public class ReportingPhaseFinishedEventArgs : EventArgs
    {
        public ReportingPhase ReportingPhase { get; set; }

        /// <summary>
        /// False unless set, so a finished event raised without setting it reads as a failure.
        /// </summary>
        public bool Success { get; set; }
    }
    #endregion // ReportingPhaseFinishedEventArgs

    #region PlugInProccessingEventArgs

    /// <summary>
    /// This class contains all parameters of a plug-in processing event.
    /// </summary>
    public class PlugInProcessingEventArgs : EventArgs
    {
        public ReportingPhase ReportingPhase { get; set; }
        public string PlugInName { get; set; }
    }
    #endregion // PlugInProccessingEventArgs

    #region PlugInProcessedEventArgs

    /// <summary>
    /// This class contains all parameters of a plug-in processed event.
    /// </summary>
    public class PlugInProcessedEventArgs : EventArgs
    {
        public ReportingPhase ReportingPhase { get; set; }
        public string PlugInName { get; set; }
        /// <summary>
        /// Defaults to false, so a plug-in reported without setting it counts as failed.
        /// </summary>
        public bool Success { get; set; }
    }
    #endregion // PlugInProcessedEventArgs
}
