using System;
using System.Runtime.Serialization;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Features
{
	/// <summary>
	/// Indicates that the feature set is invalid.
	/// </summary>
	[Serializable]
	[PublicUse]
	public sealed class InvalidFeatureSetException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFeatureSetException"/> class.
		/// </summary>
		public InvalidFeatureSetException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFeatureSetException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public InvalidFeatureSetException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFeatureSetException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The inner exception.</param>
		public InvalidFeatureSetException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor, needed so the exception can cross serialization boundaries.
		/// </summary>
		private InvalidFeatureSetException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
