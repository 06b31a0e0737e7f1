/*
 * Defines an exception type with no data beyond what Exception holds, so callers can catch this
 * case apart from other errors.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.Host
{
	[Serializable]
	public sealed class ProjectAlreadyExistsException : Exception
	{
		#region Construction

		public ProjectAlreadyExistsException()
		{
		}

		public ProjectAlreadyExistsException(
			string message)
			: base(message)
		{
		}

		public ProjectAlreadyExistsException(
			string message,
			Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization finds this constructor by reflection, so it still works though it is
		/// private.
		/// </summary>
		private ProjectAlreadyExistsException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{
		}

		#endregion
	}
}
