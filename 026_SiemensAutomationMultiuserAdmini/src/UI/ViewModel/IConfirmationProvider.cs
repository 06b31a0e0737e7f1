namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Interface for View to provide confirmation prompts.
    /// </summary>
    public interface IConfirmationProvider
    {
        /// <summary>
        /// Prompts the user to confirm a given action.
        /// </summary>
        /// <param name="name">Name of the confirmation to allow prompting the user different messages for different actions.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="message">Message of the dialog.</param>
        /// <returns><code>true</code> if the user has confirmed the requested action; otherwise the return value is <code>false</code>.</returns>
        bool ConfirmAction(ConfirmationName name, string title, string message);
    }
}
