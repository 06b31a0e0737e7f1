/*
 * Holds WPF value converters for the administration views. They turn an error view model into a
 * localized message, a history entry status into one of four configurable icons, and a project's
 * lock flag, lock user and lock session into a localized state text. Each converter works one way
 * only: every ConvertBack throws.
 */
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.Portal.Server.Administration.Resources;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Siemens.Automation.Multiuser.Powertools.GUI.View
{
    /// <summary>
    /// Converts an <see cref="ErrorType"/> to a localized display message.
    /// </summary>
    public class ErrorTypeToStringConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be the ErrorViewModel itself, because some cases also read its
            // Exception. Any other non-null value makes this cast throw.
            var error = (ErrorViewModel)value;
            var type = error.Type;
            switch (type)
            {
                case ErrorType.Unknown:
                    return ErrorMessages.UnknownError;
                case ErrorType.AccessDenied:
                    return ErrorMessages.AccessDenied;
                case ErrorType.AccessDeniedAddingUser:
                    // This case requires the error's Exception to be an
                    // AccessDeniedAddingUserAdministrationException, or the cast throws. The
                    // dropped names are joined with a bare comma, so names "u1" and "u2" produce
                    // the message text, a space, then "u1,u2".
                    var exception = (AccessDeniedAddingUserAdministrationException)error.Exception;
                    var users = String.Join(",", exception.DroppedNames());
                    return ErrorMessages.AccessDeniedAddingUser + " " + users;
                case ErrorType.InvalidUser:
                    return ErrorMessages.InvalidUser;
                case ErrorType.ProjectInUse:
                    return ErrorMessages.ProjectInUse;
                case ErrorType.ProjectLockRequired:
                    return ErrorMessages.ProjectLockRequired;
                case ErrorType.ProjectNotFound:
                    return ErrorMessages.ProjectNotFound;
                case ErrorType.SecurityNegotiationFailed:
                    return ErrorMessages.SecurityNegotiationFailed;
                case ErrorType.ServerFault:
                    return ErrorMessages.ServerFault;
                case ErrorType.ServerUnreachable:
                    return ErrorMessages.ServerUnreachable;
                case ErrorType.UserInvalidRole:
                    return ErrorMessages.UserInvalidRole;
                case ErrorType.WorkspaceNotFound:
                    return ErrorMessages.WorkspaceNotFound;
                case ErrorType.FailedToAcquireProjectLock:
                    return ErrorMessages.FailedToAcquireProjectLock;
                case ErrorType.RevisionUnavailable:
                    return ErrorMessages.RevisionUnavailable;
                case ErrorType.RollbackFailed:
                    return ErrorMessages.RollbackFailed;
                case ErrorType.HistoryExportFailed:
                    return ErrorMessages.HistoryExportFailed;
                case ErrorType.ResourceLimitReached:
                    return ErrorMessages.ResourceLimitReached;
                case ErrorType.InvalidChangeData:
                    return ErrorMessages.InvalidChangeData;
                case ErrorType.FileSystem:
                    // The exception message is appended directly after the resource text, with no
                    // separator added here.
                    return ErrorMessages.FileSystemError + error.Exception.Message;
                case ErrorType.RevisionInUse:
                    return ErrorMessages.RevisionInUse;
                case ErrorType.ServerTooBusy:
                    return ErrorMessages.ServerTooBusy;
                case ErrorType.TransferPathTooLong:
                    return ErrorMessages.TransferPathTooLong;
                case ErrorType.AccessDeniedToTargetPath:
                    return ErrorMessages.AccessDeniedToTargetPath;
                case ErrorType.ProjectLocked:
                    return ErrorMessages.ProjectLocked;
                case ErrorType.RollbackToLowerVersion:
                    return ErrorMessages.RollbackToLowerVersion;
                default:
                    // Any ErrorType value without a case above lands here. A value added to the
                    // enum must also be added to this switch.
                    throw new ArgumentOutOfRangeException(nameof(value), $"Unimplemented case in switch-Statement: {nameof(ErrorType)}.{type}");
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: any binding that writes back through this converter throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a <see cref="HistoryEntryStatus"/> to an <see cref="ImageSource"/>. Has specific properties for the different <see cref="ImageSource"/>s that are returned in certain cases.
    /// </summary>
    public class HistoryEntryStatusToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets an icon indicating unavailable project status.
        /// </summary>
        public ImageSource UnavailableIcon { get; set; }

        /// <summary>
        /// Gets or sets an icon indicating available project status.
        /// </summary>
        public ImageSource AvailableIcon { get; set; }

        /// <summary>
        /// Gets or sets an icon indicating retained project status.
        /// </summary>
        public ImageSource RetainedIcon { get; set; }

        /// <summary>
        /// Gets or sets an icon indicating that project can <i>not</i> be retained.
        /// </summary>
        public ImageSource AvailableNoRetainIcon { get; set; }

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null status, for example before the row's data arrives, shows no image instead of
            // throwing.
            if (value == null)
            {
                return null;
            }

            // Unboxing requires a boxed HistoryEntryStatus. Any other type throws
            // InvalidCastException here, not the ArgumentOutOfRangeException below.
            switch ((HistoryEntryStatus)value)
            {
                case HistoryEntryStatus.Unavailable:
                    // The icon properties are plain settable properties, so an icon that was never
                    // set comes back as null and nothing is drawn.
                    return this.UnavailableIcon;
                case HistoryEntryStatus.Retained:
                    // Retained maps to AvailableIcon and RetainedAndRestorable maps to
                    // RetainedIcon. Keep this pairing in mind when reassigning the icon
                    // properties.
                    return this.AvailableIcon;
                case HistoryEntryStatus.RetainedAndRestorable:
                    return this.RetainedIcon;
                case HistoryEntryStatus.RetainedAndNotRestorable:
                    return AvailableNoRetainIcon;
                default:
                    // Reached only for a numeric value outside the four listed members.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, like the other converters here.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a <see cref="ProjectViewModel.Locked"/> value together with <see cref="ProjectViewModel.LockUser"/> and <see cref="ProjectViewModel.LockSession"/> to a localized message for the project state in the project overview.
    /// Expects the values in a <c>values</c>-array consisting of <see cref="ProjectViewModel.Locked"/>, <see cref="ProjectViewModel.LockUser"/> and <see cref="ProjectViewModel.LockSession"/> in this order.
    /// </summary>
    public class ProjectViewModelToStateStringConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or a length other than 3 throws. The three bindings must therefore be
            // declared in the Locked, LockUser, LockSession order.
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (values.Length != 3)
            {
                throw new ArgumentException("Expected 3 values", nameof(values));
            }

            // Using "as" turns a value of the wrong type, such as an unresolved binding value,
            // into null rather than an exception.
            var locked = values[0] as bool?;
            var lockUser = values[1] as string;
            var lockSession = values[2] as int?;

            // A null Locked value counts as unlocked, so a missing or failed lock binding shows
            // Unlocked.
            if (!locked.GetValueOrDefault())
            {
                return UITexts.Unlocked;
            }

            if (!string.IsNullOrEmpty(lockUser))
            {
                // For example, user "u1" with session 5 gives the LockedBy text, "u1" in quotes,
                // the InSession text, then 5. A null session leaves an empty slot at the end.
                return $"{UITexts.LockedBy} \"{lockUser}\" {UITexts.InSession} {lockSession}";
            }

            // Without a user name, the session number is shown when present. Otherwise the plain
            // Locked text is returned.
            if (lockSession.HasValue)
            {
                return $"{UITexts.Locked} {UITexts.InSession} {lockSession}";
            }

            return UITexts.Locked;

        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only: this converter cannot split the state text back into its three values.
            throw new NotImplementedException();
        }
    }
}
