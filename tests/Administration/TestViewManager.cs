/*
 * Each ShowView overload and prompt records what it shows under a lock, then answers from a
 * property the test sets beforehand. Dialogs get a callback, message boxes and the certificate
 * prompt get a boolean, and the file, folder and user pickers get a prepared result. Tests read
 * the record through ShownOf<T>, which filters a snapshot by type. Counting shown views is how the
 * tests tell whether a prompt appeared.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Tests.Administration
{
    /// <summary>
    /// What the missing WPF host passes to the view-model module: the view manager. Each view it is
    /// asked to show is answered the way a user would answer it (set here by the test), through the
    /// view model's own commands and properties; every view shown is recorded.
    /// </summary>
    internal sealed class TestViewManager : IViewManager
    {
        /// <summary>
        /// Guards m_Shown so Record and Shown never touch the list at the same time.
        /// </summary>
        private readonly object m_Lock = new object();
        /// <summary>
        /// Every view, certificate and picker label shown, in order; it is never cleared, so counts
        /// grow over the app's life.
        /// </summary>
        private readonly List<object> m_Shown = new List<object>();

        /// <summary>
        /// Raised with null event args before the AddServer callback runs.
        /// </summary>
        public event EventHandler<AddServerViewShownEventArgs> AddServerViewShown;

        public event EventHandler<EditServerViewShownEventArgs> EditServerViewShown;

        /// <summary>True clicks OK (or Yes), false Cancel (or No).</summary>
        public bool ConfirmMessageBoxes { get; set; } = true;

        /// <summary>Ticks the box "do not show this message again" before answering.</summary>
        public bool TickCheckBox { get; set; }

        public Action<AddServerViewModel> AddServer { get; set; }

        public Action<EditServerViewModel> EditServer { get; set; }

        public Action<AddNoteViewModel> AddNote { get; set; }

        public Action<RetainRevisionViewModel> RetainRevision { get; set; }

        public Action<LoginDialogViewModel> Login { get; set; }

        public Action<MoveSessionArgumentsViewModel> MoveSession { get; set; }

        /// <summary>
        /// Null makes ShowUserPicker report a cancelled picker.
        /// </summary>
        public Tuple<string[], string[]> PickedUsers { get; set; }

        /// <summary>
        /// Refuses every certificate by default, so an unexpected prompt makes the check fail.
        /// </summary>
        public Func<X509Certificate2, bool> ConfirmCertificate { get; set; } = certificate => false;

        public string FolderBrowserResult { get; set; }

        public string SaveFileResult { get; set; }

        public IReadOnlyList<object> Shown
        {
            get
            {
                lock (m_Lock)
                {
                    // Returns a copy, so callers can enumerate while more views are recorded.
                    return m_Shown.ToArray();
                }
            }
        }

        public void ShowView(MainViewModel viewModel) => Record(viewModel);

        public void ShowView(AddServerViewModel viewModel)
        {
            Record(viewModel);
            AddServerViewShown?.Invoke(this, null);
            // The callback runs inside ShowView, so whatever it does to the dialog is done before
            // the command that opened the dialog returns; with no callback the dialog is left
            // untouched.
            AddServer?.Invoke(viewModel);
        }

        public void ShowView(EditServerViewModel viewModel)
        {
            Record(viewModel);
            EditServerViewShown?.Invoke(this, null);
            EditServer?.Invoke(viewModel);
        }

        public void ShowView(MoveSessionArgumentsViewModel viewModel)
        {
            Record(viewModel);
            MoveSession?.Invoke(viewModel);
        }

        public void ShowView(LoginDialogViewModel viewModel)
        {
            Record(viewModel);
            Login?.Invoke(viewModel);
        }

        public bool ShowUserPicker(out Tuple<string[], string[]> userNames)
        {
            // Pickers have no view model, so a fixed label is recorded to make them countable.
            Record("user picker");
            userNames = PickedUsers;
            return PickedUsers != null;
        }

        public bool ShowCertificateConfirmationPrompt(X509Certificate2 certificate)
        {
            Record(certificate);
            return ConfirmCertificate(certificate);
        }

        public bool ShowFolderBrowserDialog(string currentPath, out string result)
        {
            Record("folder browser");
            result = FolderBrowserResult;
            // A null result stands for a cancelled dialog and makes the method return false.
            return result != null;
        }

        public bool ShowSaveFileDialog(string currentPath, string defaultExtension, string filter, out string result)
        {
            Record("save file");
            result = SaveFileResult;
            return result != null;
        }

        public void ShowView(MessageBoxViewModel viewModel)
        {
            Record(viewModel);
            // Only a box that shows the checkbox gets it ticked. OkCommand or CancelCommand then
            // runs according to ConfirmMessageBoxes, so the answer goes back through the box's own
            // command.
            if (viewModel.IsCheckBoxVisible)
            {
                viewModel.IsCheckBoxChecked = TickCheckBox;
            }
            (ConfirmMessageBoxes ? viewModel.OkCommand : viewModel.CancelCommand).Execute(null);
        }

        public void ShowView(AddNoteViewModel viewModel)
        {
            Record(viewModel);
            AddNote?.Invoke(viewModel);
        }

        public void ShowView(RetainRevisionViewModel viewModel)
        {
            Record(viewModel);
            RetainRevision?.Invoke(viewModel);
        }

        /// <summary>
        /// Filters by runtime type: ShownOf&lt;X509Certificate2&gt; counts only certificate prompts
        /// and ignores message boxes and labels.
        /// </summary>
        public List<T> ShownOf<T>()
        {
            var result = new List<T>();
            foreach (var view in Shown)
            {
                if (view is T typed)
                {
                    result.Add(typed);
                }
            }
            return result;
        }

        private void Record(object view)
        {
            lock (m_Lock)
            {
                m_Shown.Add(view);
            }
        }
    }
}
