/*
 * Reports that a file or sub-directory name already exists in a directory, and keeps the offending
 * name in DuplicateName. The constructor that takes a name and an ArgumentException builds the
 * message from that name; the other public constructors leave DuplicateName null. Under binary
 * serialization, GetObjectData writes the name under the key DuplicateName and the protected
 * constructor reads it back.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace Siemens.Automation.Archiving
{
    [Serializable]
    public class DuplicateDirectoryElementNameException : Exception
    {
        public string DuplicateName { get; }

        public DuplicateDirectoryElementNameException()
            : base() { }

        public DuplicateDirectoryElementNameException(string message)
            : base(message) { }

        public DuplicateDirectoryElementNameException(string message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// This overload is chosen only when the second argument is typed ArgumentException; with a
        /// plain Exception the message constructor wins, so the string becomes the message and
        /// DuplicateName stays null.
        /// </summary>
        public DuplicateDirectoryElementNameException(string duplicateName, ArgumentException innerException)
            : base($"The file or sub-directory name '{duplicateName}' exists already in this directory and cannot be added once more", innerException)
        {
            DuplicateName = duplicateName;
        }

        protected DuplicateDirectoryElementNameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // The key must match the one written in GetObjectData.
            DuplicateName = info.GetString("DuplicateName");
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            base.GetObjectData(info, context);
            info.AddValue("DuplicateName", DuplicateName, typeof(string));
        }
    }
}
