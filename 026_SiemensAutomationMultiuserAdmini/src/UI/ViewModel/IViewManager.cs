using System;
using System.Security.Cryptography.X509Certificates;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Interface for View to provide different view opened by menu entries.
    /// </summary>
    public interface IViewManager
    {
        /// <summary>
        /// Event that is called when an add server view was shown.
        /// </summary>
        event EventHandler<AddServerViewShownEventArgs> AddServerViewShown;

        /// <summary>
        /// Event that is called when an edit server view was shown.
        /// </summary>
        event EventHandler<EditServerViewShownEventArgs> EditServerViewShown;
 
        /// <summary>
        /// Shows the main view.
        /// </summary>
        /// <param name="viewModel">ViewModel of the main view.</param>
        void ShowView(MainViewModel viewModel);

        /// <summary>
        /// Shows the View for adding a server.
        /// </summary>
        /// <param name="viewModel">ViewModel of the AddServerView.</param>
        void ShowView(AddServerViewModel viewModel);

        /// <summary>
        /// Shows the View for editing a server.
        /// </summary>
        /// <param name="viewModel">ViewModel of the EditServerView.</param>
        void ShowView(EditServerViewModel viewModel);

        /// <summary>
        /// Shows the View for moving sessions.
        /// </summary>
        /// <param name="viewModel">ViewModel of the MoveSessionArgumentsView.</param>
        void ShowView(MoveSessionArgumentsViewModel viewModel);

        /// <summary>
        /// Shows the View for logging in.
        /// </summary>
        /// <param name="viewModel"></param>
        void ShowView(LoginDialogViewModel viewModel);

        /// <summary>
        /// Shows the View for picking users.
        /// </summary>
        /// <param name="userNames">List of user names that were picked</param>
        /// <returns><code>true</code> if dialog was committed with <code>Ok</code>; Otherwise false.</returns>
        bool ShowUserPicker(out Tuple<string[], string[]> userNames);

        /// <summary>
        /// Shows the View asking the user to confirm an unknown server certificate.
        /// </summary>
        /// <param name="certificate">Certificate that was received from the server.</param>
        /// <returns><code>true</code> if user has accepted to proceed with this certificate; Otherwise false.</returns>
        bool ShowCertificateConfirmationPrompt(X509Certificate2 certificate);

        /// <summary>
        /// Shows a folder browser dialog.
        /// </summary>
        /// <param name="currentPath"></param>
        /// <param name="result"></param>
        /// <returns><code>true</code> if dialog was committed with <code>Ok</code>; Otherwise false.</returns>
        bool ShowFolderBrowserDialog(string currentPath, out string result);

        /// <summary>
        /// Shows the save file dialog.
        /// </summary>
        /// <param name="currentPath"></param>
        /// <param name="defaultExtension"></param>
        /// <param name="filter"></param>
        /// <param name="result"></param>
        /// <returns><code>true</code> if dialog was committed with <code>Ok</code>; Otherwise false.</returns>
        bool ShowSaveFileDialog(string currentPath, string defaultExtension, string filter, out string result);

        /// <summary>
        /// Show the message box view
        /// </summary>
        /// <param name="viewModel">Message box view model</param>
        void ShowView(Siemens.Automation.UI.Common.ViewModel.MessageBoxViewModel viewModel);

        /// <summary>
        /// Show the add note view
        /// </summary>
        /// <param name="viewModel">Add note view model</param>
        void ShowView(AddNoteViewModel viewModel);

        /// <summary>
        /// Shows the retain revision view
        /// </summary>
        /// <param name="viewModel">Retain revision view model</param>
        void ShowView(RetainRevisionViewModel viewModel);
    }
}
