#region Used namespaces

using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using Siemens.Automation.UI.Common.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public partial class ProjectViewModel
    {
        #region Non-public methods

        /// <summary>
        /// Takes the project lock from the session holding it, after confirmation, then reloads so
        /// the view shows the unlocked project.
        /// </summary>
        void RemoveLockCommandExecute()
        {
            bool confirmed = m_ConfirmationProvider.ConfirmAction
            (
                ConfirmationName.UnlockProject,
                UITexts.RemoveLock,
                UITexts.DoYouReallyWantToRemoveTheLock
            );

            if (!confirmed)
                return;

            ResetErrors();
            RunBackgroundTask(() => m_Project.ReleaseLock(), () => ReloadCommand.ExecuteConditionally());
        }

        #endregion Non-public methods
    }
}
