namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Interface for View to provide informations
    /// </summary>
    public interface IInformationProvider
    {
        /// <summary>
        /// Prompts the user to obey informations for a action.
        /// </summary>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="informationMessage">Message of the dialog.</param>
        /// <returns><code>true</code> if the user has confirmed the requested action via ok button; Otherwise <code>false</code> .</returns>
        bool InformationOnAction(string title, string informationMessage);
    }
}
