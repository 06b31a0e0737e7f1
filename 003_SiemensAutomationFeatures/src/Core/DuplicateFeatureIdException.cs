using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	/// Indicates that the feature id is defined multiple times.
	/// </summary>
	[Serializable]
    [SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic", Justification = "This is only used internally and will not be exposed to client code.")]
	internal sealed class DuplicateFeatureIdException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DuplicateFeatureIdException"/> class.
		/// </summary>
		public DuplicateFeatureIdException(string featureId)
		{
			FeatureId = featureId;
		}

		/// <summary>
		/// Restores FeatureId from the value stored by GetObjectData. The key name must stay in
		/// sync with the one written there.
		/// </summary>
		private DuplicateFeatureIdException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			if (info == null) throw new ArgumentNullException("info");
			FeatureId = info.GetString("FeatureId");
		}

		/// <summary>
		/// Gets the duplicate feature Id.
		/// </summary>
		public string FeatureId { get; }

		/// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is a null reference (Nothing in Visual Basic).</exception>
        /// <filterpriority>2</filterpriority>
        /// <PermissionSet>
        ///     <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
        ///     <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
        /// </PermissionSet>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
			base.GetObjectData(info, context);
			// Stores FeatureId under the same key that the serialization constructor reads back.
			info.AddValue("FeatureId", FeatureId);
        }
	}
}
