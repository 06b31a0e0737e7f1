using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	/// <summary>
	/// View model for project users.
	/// </summary>
	public class ProjectUserViewModel : UserViewModel
    {
        /// <summary>
        /// Works out, in the background, whether this user's project role is the same as the user's
        /// role on the server.
        /// </summary>
        private readonly IUser m_User;
        private readonly IProject m_Project;
        private readonly Lazy<RelayCommand> m_ReloadCommand;
        private bool m_IsRoleInherited;

		#region Properties

		/// <summary>
		/// True if the rights are inherited from the server, that means project roles and server roles are the same.
		/// </summary>
		public override bool IsRoleInherited
        {
            get { return m_IsRoleInherited; }
            protected set { UpdateProperty(ref m_IsRoleInherited, value); }
        }


        /// <summary>
        /// Gets the reload command.
        /// </summary>
        public override ICommand ReloadCommand => m_ReloadCommand.Value;
        #endregion


        /// <summary>
        /// Creates an instance of <see cref="ProjectUserViewModel"/>.
        /// </summary>
        /// <param name="user">The backend user.</param>
        /// <param name="project">The backend <see cref="IProject"/> object.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        ///  <exception cref="System.ArgumentNullException">project</exception>
        public ProjectUserViewModel(IUser user, IProject project, ProjectRoleViewModel parentViewModel)
            : base(parentViewModel, user)
        {
            if (project == null)
                throw new ArgumentNullException(nameof(project));

            m_User = user;
            m_Project = project;
            m_ReloadCommand = RelayCommand.Lazy(LoadAsync);
            LoadAsync();
        }

        #region Methods

        private void LoadAsync()
        {
            ResetErrors();
            Task.Factory.StartNew(() => {
	            // Only the first matching role counts on each side, so a user with several roles
	            // is judged by the first one found.
	            var serverRole = m_Project.Server.Roles.FirstOrDefault(role => role.ContainsUser(m_User));
	            var projectRole = m_Project.Roles.FirstOrDefault(role => role.ContainsUser(m_User));
	            // The result is false when the user has no server role; what happens when there is
	            // no project role is left to Matches.
	            return serverRole != null && serverRole.Matches(projectRole);
            }).ContinueInCurrentContext(t =>
            {
                // When the task failed, CheckTask returns false and IsRoleInherited stays as it
                // was.
                if (!CheckTask(t))
                    return;
                IsRoleInherited = t.Result;
            });
        }

        #endregion
    }
}
