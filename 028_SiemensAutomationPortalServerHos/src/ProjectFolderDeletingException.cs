/*
 * Defines a serializable exception type that holds only what Exception holds, and each public
 * constructor passes its message and inner exception unchanged to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.Host
{
    [Serializable]
    public sealed class ProjectFolderDeletingException : Exception
    {
        #region Construction

        public ProjectFolderDeletingException()
        {
        }

        public ProjectFolderDeletingException(
            string message)
            : base(message)
        {
        }

        public ProjectFolderDeletingException(
            string message,
            Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Runtime serialization calls this private constructor by reflection to rebuild the
        /// message and inner exception that the base class stores.
        /// </summary>
        private ProjectFolderDeletingException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
