/*
 * Gives one role of a user management view its list of users and commands to add a user, remove a
 * user, or move a user to the neighbouring role. Roles are chained through NextRoleViewModel and
 * PreviousRoleViewModel. Moving to the next role removes the user here and adds it there. Moving
 * to the previous role adds the user there, and removes it here only if its role is not inherited.
 * Each change passes a confirmation prompt and runs as a background task, and on completion the
 * parent's ReloadCommand rebuilds the view. The selection lives in the parent, and each role
 * reports it only for its own users. The non-generic base lets code use a role without its type
 * arguments.
 */
namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    using Siemens.Automation.Portal.Server.Administration.ViewModel;
    using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
    using Siemens.Automation.UI.Common.ViewModel;

    /// <summary>
    /// View Model -  role
    /// </summary>
    public abstract class RoleViewModel<TViewModel, TModel> : RoleViewModel
        where TViewModel : RoleViewModel<TViewModel, TModel>
        where TModel : IRole
    {
        private readonly IViewManager m_ViewManager;
        private readonly IConfirmationProvider m_ConfirmationProvider;
        private readonly IUserInfo m_UserInfo;
        private readonly UserManagementViewModel<TViewModel, TModel> m_ParentViewModel;
        /// <summary>
        /// Assigned from outside; null means there is no following role, which makes HasNextRole
        /// false and disables MoveToNextRoleCommand.
        /// </summary>
        private RoleViewModel<TViewModel, TModel> m_NextRoleViewModel;
        private RoleViewModel<TViewModel, TModel> m_PreviousRoleViewModel;
        private readonly Lazy<RelayCommand> m_AddUserCommand;
        private readonly Lazy<RelayCommand> m_RemoveUserCommand;
        private readonly Lazy<RelayCommand> m_MoveToNextRoleCommand;
        private readonly Lazy<RelayCommand> m_MoveToPreviousRoleCommand;

        /// <summary>
        /// LoadUsersAsync calls this for each loaded user; the derived type decides which concrete
        /// user view model is built.
        /// </summary>
        protected abstract UserViewModel CreateUserViewModel(IUser user);

        /// <summary>
        /// Keyed by each view model's User.
        /// </summary>
        public override ObservableDictionary<IUser, UserViewModel> Users { get; }

        public IRole Role { get; }
        
        public ICommand AddUserCommand
        {
            get { return this.m_AddUserCommand.Value; }
        }

        public override ICommand RemoveUserCommand
        {
            get { return this.m_RemoveUserCommand.Value; }
        }

        public override ICommand MoveToNextRoleCommand
        {
            get { return this.m_MoveToNextRoleCommand.Value; }
        }

        public override ICommand MoveToPreviousRoleCommand
        {
            get { return this.m_MoveToPreviousRoleCommand.Value; }
        }

        public string Name
        {
            get { return this.Role.Name; }
        }

        /// <summary>
        /// HasNextRole is computed from NextRoleViewModel, which is why the attribute names that
        /// property.
        /// </summary>
        [DependsOn("NextRoleViewModel")]
        public bool HasNextRole
        {
            get { return this.NextRoleViewModel != null; }
        }

        public RoleViewModel<TViewModel, TModel> NextRoleViewModel
        {
            get
            {
                return this.m_NextRoleViewModel;
            }

            set
            {
                this.UpdateProperty(ref this.m_NextRoleViewModel, value, "NextRoleViewModel");
            }
        }

        [DependsOn("PreviousRoleViewModel")]
        public bool HasPreviousRole
        {
            get { return this.PreviousRoleViewModel != null; }
        }

        public RoleViewModel<TViewModel, TModel> PreviousRoleViewModel
        {
            get
            {
                return this.m_PreviousRoleViewModel;
            }

            set
            {
                this.UpdateProperty(ref this.m_PreviousRoleViewModel, value, "PreviousRoleViewModel");
            }
        }

        public UserViewModel SelectedUser
        {
            // Returns the parent's selection only if this role contains it, otherwise null. So
            // when a user of another role is selected, this role's user commands see no selection.
            get { return this.m_ParentViewModel.SelectedUser != null && this.Users.Contains(this.m_ParentViewModel.SelectedUser) ? this.m_ParentViewModel.SelectedUser : null; }
            // The value is written to the parent, which notifies each role subscribed to that
            // parent through the handler set up in the constructor.
            set { this.m_ParentViewModel.SelectedUser = value; }
        }
        
        protected RoleViewModel(IViewManager viewManager, IConfirmationProvider confirmationProvider, IUserInfo userInfo, IRole role, UserManagementViewModel<TViewModel, TModel> parentViewModel)
        {
            if (viewManager == null)
            {
                throw new ArgumentNullException("viewManager");
            }

            if (confirmationProvider == null)
            {
                throw new ArgumentNullException("confirmationProvider");
            }

            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            this.Role = role;
            this.m_ViewManager = viewManager;
            this.m_ConfirmationProvider = confirmationProvider;
            this.m_ParentViewModel = parentViewModel;
            this.m_UserInfo = userInfo;
            
            // Forwards the parent's SelectedUser change as this role's own, because this role's
            // SelectedUser depends on it and the commands below watch it.
            this.m_ParentViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "SelectedUser")
                {
                    this.OnPropertyChanged("SelectedUser");
                }
            };

            this.m_AddUserCommand = RelayCommand.Lazy(this.AddUserCommandExecute);
            // The property names passed with each command are exactly the ones its CanExecute
            // method reads.
            this.m_RemoveUserCommand = RelayCommand.Lazy(this.RemoveUserCommandExecute, this.RemoveUserCommandCanExecute, this, "SelectedUser");
            this.m_MoveToPreviousRoleCommand = RelayCommand.Lazy(this.MoveToPreviousRoleCommandExecute, this.MoveToPreviousRoleCommandCanExecute, this, "SelectedUser", "HasPreviousRole");
            this.m_MoveToNextRoleCommand = RelayCommand.Lazy(this.MoveToNextRoleCommandExecute, this.MoveToNextRoleCommandCanExecute, this, "HasNextRole", "SelectedUser");
            this.Users = new ObservableDictionary<IUser, UserViewModel>(vm => vm.User);
        }

        private void AddUserCommandExecute()
        {
            // Item1 holds names that can be added and Item2 holds names that were dropped, as
            // PreProcessUserNamesForAdding reads them.
            Tuple<string[], string[]> userNames;

            if (!this.m_ViewManager.ShowUserPicker(out userNames))
            {
                return;
            }

            if (!this.PreProcessUserNamesForAdding(userNames))
            {
                return;
            }


            // Only without the access-control feature is a confirmation asked before adding, and
            // that prompt shows the restart message.
            if (!AccessControlFeatureSet.IsEnabled())
            {
                if (!this.PromptForConfirmation())
                {
                    return;
                }
            }

            this.ResetErrors();

            // Only the valid names in Item1 are sent; dropped names have already been reported or
            // accepted by the user.
            this.RunBackgroundTask(
                () => this.Role.AddUsers(userNames.Item1),
                () => this.m_ParentViewModel.ReloadCommand.ExecuteConditionally());
        }

        /// <summary>
        /// Returns whether adding should go on. If both lists are empty, it returns false silently.
        /// If there are only dropped names, it adds an error and returns false. If both lists hold
        /// names, it asks yes/no and goes on only when Success is set. If there are only valid
        /// names, it returns true without asking.
        /// </summary>
        private bool PreProcessUserNamesForAdding(Tuple<string[], string[]> userNames)
        {
            string[] validUserNames = userNames.Item1;
            string[] invalidUserNames = userNames.Item2;

            if (validUserNames.Length == 0 && invalidUserNames.Length == 0)
            {
                return false;
            }

            if (validUserNames.Length == 0 && invalidUserNames.Length != 0)
            {
                // Reported through Errors instead of a dialog, since there is nothing left to add.
                this.ShowMessageForDroppedUserNames(invalidUserNames);
                return false;
            }
            
            if (validUserNames.Length != 0 && invalidUserNames.Length != 0)
            {
                var messageBoxViewModel = GetAccessDeniedWhenAddingUsersMessageBoxViewModel(invalidUserNames);
                this.m_ViewManager.ShowView(messageBoxViewModel);

                if (!messageBoxViewModel.Success)
                {
                    return false;
                }
            }
            
            return true;
        }
        
        private void ShowMessageForDroppedUserNames(string[] droppedUserNames)
        {
            // A null or empty array adds no error.
            if (droppedUserNames == null || droppedUserNames.Length == 0)
            {
                return;
            }

            var exception = new AccessDeniedAddingUserAdministrationException(droppedUserNames);
            this.Errors.Add(ExceptionToErrorConverter.ToErrorViewModel(exception));
        }

        private static MessageBoxViewModel GetAccessDeniedWhenAddingUsersMessageBoxViewModel(string[] droppedNames)
        {
            MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel
            {
                Title = UITexts.AccessDeniedAddingUserTitle,
                Text = UITexts.AccessDeniedAddingUserDescription + " " + (string.Join(",", droppedNames) + " " + System.Environment.NewLine + " " + UITexts.AccessDeniedAddingUserQuestion),
                Buttons = MessageBoxButtons.YesNo
             };

            return messageBoxViewModel;
        }

        protected virtual bool RemoveUserCommandCanExecute()
        {
            return this.SelectedUser != null;
        }

        private void RemoveUserCommandExecute()
        {
            // Relies on RemoveUserCommandCanExecute having required a selection. The user is
            // captured here, so a later change of selection does not change which user is removed.
            IUser selectedUser = this.SelectedUser.User;

            if (!this.PromptForConfirmation(UITexts.ModificationTriggersDeletion, selectedUser.Name))
            {
                return;
            }

            this.ResetErrors();

            this.RunBackgroundTask(
                () => this.Role.RemoveUser(selectedUser),
                () => this.m_ParentViewModel.ReloadCommand.ExecuteConditionally());
        }

        private bool MoveToNextRoleCommandCanExecute()
        {
            // A user whose role is inherited cannot be moved to the next role.
            return this.HasNextRole && this.SelectedUser != null && !this.SelectedUser.IsRoleInherited;
        }

        private void MoveToNextRoleCommandExecute()
        {
            IUser user = this.SelectedUser.User;

            if (!this.PromptForConfirmation(UITexts.ModificationTriggersDemotion, user.Name))
            {
                return;
            }

            this.ResetErrors();

            this.RunBackgroundTask(
                () =>
                {
                    // Removal here runs before the add to the next role, on the background task.
                    this.Role.RemoveUser(user);
                    this.NextRoleViewModel.Role.AddUser(user);
                },
                () => this.m_ParentViewModel.ReloadCommand.ExecuteConditionally());
        }

        private bool MoveToPreviousRoleCommandCanExecute()
        {
            return this.HasPreviousRole && this.SelectedUser != null;
        }

        private void MoveToPreviousRoleCommandExecute()
        {
            // The view model itself is kept because IsRoleInherited is read later inside the
            // background task.
            UserViewModel selectedUserViewModel = this.SelectedUser;
            IUser user = selectedUserViewModel.User;

            if (!this.PromptForConfirmation(UITexts.ModificationTriggersPromotion, user.Name))
            {
                return;
            }

            this.ResetErrors();

            this.RunBackgroundTask(
                () =>
                {
                    // An inherited user is not removed from this role; the user is only added to
                    // the previous role.
                    if (!selectedUserViewModel.IsRoleInherited)
                    {
                        this.Role.RemoveUser(user);
                    }

                    this.PreviousRoleViewModel.Role.AddUser(user);
                },
                () => this.m_ParentViewModel.ReloadCommand.ExecuteConditionally());
        }

        protected void LoadUsersAsync()
        {
            // The list is emptied before the fetch, so it stays empty while loading.
            this.ResetErrors();
            this.Users.Clear();
            this.UnregisterAllItems();

            this.RunBackgroundTask(
                () => new HashSet<IUser>(this.Role.Users),
                users =>
                {
                    // A reload started while this one was pending has filled the list already.
                    this.Users.Clear();
                    foreach (var user in users)
                    {
                        var userViewModel = this.CreateUserViewModel(user);
                        this.Users.Add(userViewModel);
                    }
                });
        }

        /// <summary>
        /// Builds one message. With the access-control feature on, it is the action text plus
        /// OperationAffectsUserAccess; with the feature off, it is the restart text only and
        /// messageForAction is ignored. For example, a user removing themselves with the feature on
        /// gets deletion text, access text, a blank line, the current-user warning, a blank line,
        /// then the question. Every prompt uses the same ConfirmationName.
        /// </summary>
        private bool PromptForConfirmation(
            string messageForAction = "",
            string affectedUser = null)
        {
            string confirmationMessage;
            if (AccessControlFeatureSet.IsEnabled())
            {
                confirmationMessage = messageForAction +
                                      UITexts.OperationAffectsUserAccess;
            }
            else
            {
                confirmationMessage = UITexts.ModificationTriggersRestart;
            }

            if (affectedUser != null && this.m_UserInfo.IsCurrentUser(affectedUser))
            {
                // Two newlines leave a blank line between paragraphs of the message.
                confirmationMessage += "\n";
                confirmationMessage += "\n";
                confirmationMessage += UITexts.OperationAffectsCurrentUser;
            }

            confirmationMessage += "\n";
            confirmationMessage += "\n";
            confirmationMessage += UITexts.DoYouWantToContinue;

            return this.m_ConfirmationProvider.ConfirmAction(
                ConfirmationName.UserManagementChangeRestart,
                UITexts.UserManagement,
                confirmationMessage);
        }
    }

    /// <summary>
    /// A base class that methods can make use of without knowing the exact type of Users in the assigned role over T (polymorphism vs. static binding).
    /// </summary>
    public abstract class RoleViewModel : HierarchicalViewModelBase<UserViewModel>
    {
        public abstract ObservableDictionary<IUser, UserViewModel> Users { get; }
        public abstract ICommand RemoveUserCommand { get; }
        public abstract ICommand MoveToNextRoleCommand { get; }
        public abstract ICommand MoveToPreviousRoleCommand { get; }

        public System.Collections.ObjectModel.ObservableCollection<object> Items { get; } = new System.Collections.ObjectModel.ObservableCollection<object>();

        protected RoleViewModel() : base(false)
        {
        }
    }
}
