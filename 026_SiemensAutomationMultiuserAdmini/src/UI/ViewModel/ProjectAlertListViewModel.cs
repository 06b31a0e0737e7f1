using Siemens.Automation.Multiuser.Communication.Facade.Project;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Represents a view model for a project <see cref="IProject"/>'s alert list.
    /// </summary>
    public class ProjectAlertListViewModel : AlertListViewModelBase
    {
        /// <summary>
        /// The project is passed to the base class as the single scope of this alert list.
        /// </summary>
        public ProjectAlertListViewModel(IViewModelFactory viewModelFactory, IConfirmationProvider confirmationProvider, IProject project)
            : base(viewModelFactory, confirmationProvider, project)
        {
        }
    }
}
