namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    /// <summary>
    /// Interface for components that need access to services for error handling.
    /// </summary>
    internal interface IErrorHandler
    {
        /// <summary>
        /// Handles an error.
        /// </summary>
        /// <param name="errorMessage">Error message to present to user.</param>
        /// <param name="detailedErrorMessage">Advanced information for the error.</param>
        void HandleError(string errorMessage, string detailedErrorMessage);
    }
}
