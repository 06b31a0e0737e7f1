using System;
using System.Runtime.Serialization;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Features
{
	/// <summary>
	///   Indicates that a specified feature id is not known in the feature set.
	/// </summary>
	[Serializable]
	[PublicUse]
	public sealed class UnknownFeatureException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownFeatureException"/> class.
		/// </summary>
		public UnknownFeatureException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownFeatureException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public UnknownFeatureException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownFeatureException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The inner exception.</param>
		public UnknownFeatureException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor, needed so the exception can cross serialization boundaries.
		/// </summary>
		private UnknownFeatureException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
