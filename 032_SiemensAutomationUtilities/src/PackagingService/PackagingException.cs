using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities.PackagingService
{
	/// <summary>
	/// An exception that represents packaging exceptions.
	/// </summary>
	[Serializable]
	[PublicUse]
	public sealed class PackagingException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PackagingException"/> class.
		/// </summary>
		public PackagingException()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PackagingException"/> class using an error message.
		/// </summary>
		/// <param name="message">
		/// The error message that explains the reason for the exception.
		/// </param>
		public PackagingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PackagingException"/> class using an error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">
		/// The error message that explains the reason for the exception.
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the <see cref="PackagingException"/>. If the <paramref name="innerException"/> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.
		/// </param>
		public PackagingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PackagingException"/> class using serialization information and a streaming context.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized the object data about the exception being thrown.
		/// </param>
		/// <param name="context">
		/// The contextual information about the source or destination.
		/// </param>
		private PackagingException(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// The key must match the one written in GetObjectData. GetString throws a
			// SerializationException if it is absent.
			this.PackageFileName = info.GetString("PackageFileName");
		}

		/// <summary>
		/// Gets/Sets Package FileName.
		/// </summary>
		public string PackageFileName
		{
			// No constructor sets this, so it stays null until a caller assigns it. A null value
			// still round-trips through serialization.
			set;
			get;
		}

		/// <summary>
		/// When overridden in a derived class, sets the SerializationInfo with information about the exception.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized the object data about the exception being thrown.
		/// </param>
		/// <param name="context">
		/// The contextual information about the source or destination.
		/// </param>
		public override void GetObjectData(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			// Checked before any use so a null info fails with ArgumentNullException rather than a
			// NullReferenceException.
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// SerializationInfo looks values up by name, so adding this before the base call
			// leaves the base fields unaffected. The key must stay in step with the serialization
			// constructor.
			info.AddValue("PackageFileName", this.PackageFileName);
			base.GetObjectData(info, context);
		}
	}
}
