/*
 * Maps an administration exception to the error view model that matches it. The extension method
 * casts the exception to dynamic, so the overload is chosen at run time from the exception's
 * actual type rather than from its declared type. A type with no overload of its own falls back to
 * the most specific base type that has one, and finally to ErrorType.Unknown.
 */
namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	internal static class ExceptionToErrorConverter
	{
		/// <summary>
		/// Without the dynamic cast, every call would bind at compile time to the
		/// AdministrationException overload and always produce Unknown.
		/// </summary>
		public static ErrorViewModel ToErrorViewModel(this AdministrationException ex)
		{
			return GetErrorViewModel((dynamic)ex);
		}

		/// <summary>
		/// This is the fallback for any administration exception not handled below.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(AdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.Unknown, ex);
		}

		private static ErrorViewModel GetErrorViewModel(AccessDeniedAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.AccessDenied, ex);
		}

		/// <summary>
		/// When one exception type derives from another mapped type, the more derived overload is
		/// the one picked, so each type has to keep its own overload to get its own category.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(AccessDeniedAddingUserAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.AccessDeniedAddingUser, ex);
		}

		private static ErrorViewModel GetErrorViewModel(InvalidUserAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.InvalidUser, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ProjectInUseAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ProjectInUse, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ProjectLockRequiredAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ProjectLockRequired, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ProjectNotFoundAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ProjectNotFound, ex);
		}

		private static ErrorViewModel GetErrorViewModel(SecurityNegotiationFailedAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.SecurityNegotiationFailed, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ServerFaultAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ServerFault, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ServerUnreachableAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ServerUnreachable, ex);
		}

		private static ErrorViewModel GetErrorViewModel(UserInvalidRoleAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.UserInvalidRole, ex);
		}

		private static ErrorViewModel GetErrorViewModel(WorkspaceNotFoundAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.WorkspaceNotFound, ex);
		}

		/// <summary>
		/// A ProjectLockAcquisitionException is reported as FailedToAcquireProjectLock.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(ProjectLockAcquisitionException ex)
		{
			return new ErrorViewModel(ErrorType.FailedToAcquireProjectLock, ex);
		}

		private static ErrorViewModel GetErrorViewModel(RevisionUnavailableException ex)
		{
			return new ErrorViewModel(ErrorType.RevisionUnavailable, ex);
		}

		/// <summary>
		/// A failed rollback is reported as RollbackFailed.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(RollbackException ex)
		{
			return new ErrorViewModel(ErrorType.RollbackFailed, ex);
		}

		private static ErrorViewModel GetErrorViewModel(InvalidChangeDataException ex)
		{
			return new ErrorViewModel(ErrorType.InvalidChangeData, ex);
		}

		/// <summary>
		/// A rollback to a lower version gets its own category, apart from other rollback failures.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(RollbackToLowerVersionException ex)
		{
			return new ErrorViewModel(ErrorType.RollbackToLowerVersion, ex);
		}

		private static ErrorViewModel GetErrorViewModel(HistoryExportFailedAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.HistoryExportFailed, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ResourceLimitReachedAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ResourceLimitReached, ex);
		}

		/// <summary>
		/// File system failures are reported as FileSystem errors.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(FileSystemException ex)
		{
			return new ErrorViewModel(ErrorType.FileSystem, ex);
		}

		/// <summary>
		/// A RevisionAccessAdministrationException is reported as RevisionInUse.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(RevisionAccessAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.RevisionInUse, ex);
		}

		private static ErrorViewModel GetErrorViewModel(ServerTooBusyAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ServerTooBusy, ex);
		}

		private static ErrorViewModel GetErrorViewModel(TransferPathTooLongAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.TransferPathTooLong, ex);
		}

		private static ErrorViewModel GetErrorViewModel(AccessDeniedToTargetPathAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.AccessDeniedToTargetPath, ex);
		}

		/// <summary>
		/// A locked project gets a separate category from ProjectLockRequired and
		/// FailedToAcquireProjectLock.
		/// </summary>
		private static ErrorViewModel GetErrorViewModel(ProjectLockedAdministrationException ex)
		{
			return new ErrorViewModel(ErrorType.ProjectLocked, ex);
		}
	}
}
