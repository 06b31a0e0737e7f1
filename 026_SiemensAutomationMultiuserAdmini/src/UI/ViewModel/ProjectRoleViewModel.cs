using System;
#pragma warning disable 436

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	/// <summary>
	/// ViewModel for project roles
	/// </summary>
	public sealed class ProjectRoleViewModel : RoleViewModel<ProjectRoleViewModel, IProjectRole>
	{
		/// <summary>
		/// Shows one project role and its users, and stops users whose role comes from the server
		/// from being removed here.
		/// </summary>
		private readonly IViewModelFactory m_ViewModelFactory;
		private readonly IProjectRole m_Role;

		#region Ctor

		/// <summary>
		/// Creates an instance of <see cref="ProjectRoleViewModel"/>.
		/// </summary>
		/// <param name="viewModelFactory">ViewModel factory to be used.</param>
		/// <param name="confirmationProvider">The confirmation provider.</param>
		/// <param name="userInfo">Information about the current user.</param>
		/// <param name="viewManager">The view manager.</param>
		/// <param name="role">The backend role.</param>
		/// <param name="parentViewModel">The parent this view model.</param>
		/// <exception cref="System.ArgumentNullException">viewModelFactory
		/// or
		/// role</exception>
		/// <exception cref="System.ArgumentNullException">viewModelFactory
		/// or
		/// role</exception>
		public ProjectRoleViewModel(IViewModelFactory viewModelFactory, IConfirmationProvider confirmationProvider, IUserInfo userInfo, IViewManager viewManager, IProjectRole role, ProjectUserManagementViewModel parentViewModel)
			: base(viewManager, confirmationProvider, userInfo, role, parentViewModel)
		{
			if (viewModelFactory == null)
				throw new ArgumentNullException(nameof(viewModelFactory));
			if (role == null)
				throw new ArgumentNullException(nameof(role));

			m_ViewModelFactory = viewModelFactory;
			m_Role = role;
			// Users start loading as soon as the view model is built, so the factory and role must
			// already be set.
			LoadUsersAsync();
		}

		#endregion

		/// <summary>
		/// Determines whether the remove user command can be executed.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the remove user command can be executed; otherwise, <c>false</c>.
		/// </returns>
		protected override bool RemoveUserCommandCanExecute()
		{
			// A user whose role is inherited from the server cannot be removed from the project
			// role.
			return base.RemoveUserCommandCanExecute() && !SelectedUser.IsRoleInherited;
		}

		/// <summary>
		///  Creates a user view model.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>A user view model.</returns>
		protected override UserViewModel CreateUserViewModel(IUser user)
		{
			// The project is passed to each user so the user view model can compare the user's
			// server role with the user's project role.
			return m_ViewModelFactory.CreateProjectUserViewModel(this, user, m_Role.Project);
		}
	}
}
