using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	/// Indicates that a feature document does not have the required form.
	/// </summary>
	[Serializable]
	internal sealed class InvalidFeatureDocumentException : Exception
	{
		public InvalidFeatureDocumentException(string fileName, string[] problems)
			: base("The feature document '" + fileName + "' is invalid.")
		{
			FileName = fileName;
			Problems = problems ?? new string[0];
		}

		private InvalidFeatureDocumentException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			FileName = info.GetString("FileName");
			Problems = (string[])info.GetValue("Problems", typeof(string[]));
		}

		/// <summary>
		/// The document's base URI.
		/// </summary>
		public string FileName { get; }

		/// <summary>
		/// One message per problem found.
		/// </summary>
		public string[] Problems { get; }

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null) throw new ArgumentNullException("info");
			base.GetObjectData(info, context);
			info.AddValue("FileName", FileName);
			info.AddValue("Problems", Problems);
		}
	}
}
