/*
 * Defines an exception that can carry a project name and a length limit besides the usual message
 * and inner exception. Those two get-only values are set only by the projectName constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.Host
{
    [Serializable]
    public sealed class ProjectNameTooLongException : Exception
    {
        #region Construction

        public ProjectNameTooLongException()
        {
        }

        public ProjectNameTooLongException(
            string message)
            : base(message)
        {
        }

        public ProjectNameTooLongException(
            string message,
            Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// No message is passed to the base here, so Message is the default text that Exception
        /// supplies.
        /// </summary>
        public ProjectNameTooLongException(
            string projectName,
            int maximumProjectNameLength)
        {
            ProjectName = projectName;
            MaximumProjectNameLength = maximumProjectNameLength;
        }

        /// <summary>
        /// Only base state is restored here, so ProjectName stays null and MaximumProjectNameLength
        /// stays zero, as they do with the other constructors.
        /// </summary>
        private ProjectNameTooLongException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Properties

        public string ProjectName
        {
            get;
        }

        public int MaximumProjectNameLength
        {
            get;
        }

        #endregion
    }
}
