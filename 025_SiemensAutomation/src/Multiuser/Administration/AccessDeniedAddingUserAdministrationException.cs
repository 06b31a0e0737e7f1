namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Error indicating that adding a user failed with access denied.
    /// </summary>
    public class AccessDeniedAddingUserAdministrationException : AdministrationException
    {
        /// <summary>
        /// The users which are not added because of permission problem.
        /// </summary>
        private readonly string[] m_DroppedUserNames = new string[0];

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AccessDeniedAddingUserAdministrationException"/> class.
        /// </summary>
        public AccessDeniedAddingUserAdministrationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AccessDeniedAddingUserAdministrationException"/> class.
        /// </summary>
        /// <param name="droppedUserNames">
        /// The names of the users for which the permission to add failed.
        /// </param>
        public AccessDeniedAddingUserAdministrationException(string[] droppedUserNames)
        {
            // A null list keeps the empty array, so DroppedNames never returns null.
            if (droppedUserNames != null)
            {
                // The caller's array is stored as given, not copied.
                this.m_DroppedUserNames = droppedUserNames;
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AccessDeniedAddingUserAdministrationException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        public AccessDeniedAddingUserAdministrationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AccessDeniedAddingUserAdministrationException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">The inner exception.</param>
        public AccessDeniedAddingUserAdministrationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AccessDeniedAddingUserAdministrationException"/> class.
        /// </summary>
        /// <param name="info">
        /// Serialization data.
        /// </param>
        /// <param name="context">
        /// Streaming context.
        /// </param>
        protected AccessDeniedAddingUserAdministrationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the dropped user names.
        /// </summary>
        /// <returns>
        /// The users which are not added because of permission problem.
        /// </returns>
        public string[] DroppedNames()
        {
            // Returns the stored array itself; changes made by a caller are visible to later
            // callers.
            return this.m_DroppedUserNames;
        }
    }
}
