using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Siemens.Automation.UI.Common.ViewModel;
#pragma warning disable 436

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	/// <summary>
	/// View model for project user management.
	/// </summary>
    public class ProjectUserManagementViewModel : UserManagementViewModel<ProjectRoleViewModel, IProjectRole>
    {
        /// <summary>
        /// Manages the roles of one project; the backend project is loaded through the given
        /// loader, and ProjectName is used only for display.
        /// </summary>
        private readonly IViewModelFactory m_ViewModelFactory;

        /// <summary>
        /// Name of project.
        /// </summary>
        public string ProjectName { get; }
		
        #region Ctor

		/// <summary>
		/// Creates an instance of <see cref="ProjectUserManagementViewModel"/>.
		/// </summary>
		/// <param name="viewModelFactory">ViewModel factory.</param>
		/// <param name="projectName">Name of the project (for display only).</param>
		/// <param name="projectLoader">Project backend loader.</param>
		/// <exception cref="System.ArgumentNullException">viewModelFactory
		/// or
		/// projectName</exception>
		/// <exception cref="System.ArgumentNullException">viewModelFactory
		/// or
		/// projectName</exception>
        public ProjectUserManagementViewModel(IViewModelFactory viewModelFactory, string projectName, Func<IProject> projectLoader)
            : base(projectLoader)
        {
            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));
            // ProjectName must not be null, but it can still be empty.
            if (projectName == null)
                throw new ArgumentNullException(nameof(projectName));

            m_ViewModelFactory = viewModelFactory;
            ProjectName = projectName;
        }
        #endregion
		/// <summary>
		/// Creates a role view model.
		/// </summary>
		/// <param name="role">The backend role.</param>
		/// <returns>A role view model.</returns>
        protected override ProjectRoleViewModel CreateRoleViewModel(IRole role)
        {
            // Each role view model gets this view model as its parent, which matches the parent
            // type ProjectRoleViewModel asks for.
            return m_ViewModelFactory.CreateProjectRoleViewModel(this, role);
        }
    }
}
