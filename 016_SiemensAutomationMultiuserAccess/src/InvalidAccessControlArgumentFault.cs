namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract
{
    using System.Runtime.Serialization;

    /// <summary>
    /// InvalidArgumentFault defines the fault object for a method using an invalid argument.
    /// </summary>
    [DataContract]
    public class InvalidAccessControlArgumentFault
    {
        /// <summary>
        /// Gets or sets the exception type.
        /// </summary>
        /// <value>The exception type.</value>
        [DataMember]
        public string ExceptionType { get; set; }

        /// <summary>
        /// Gets or sets the exception message.
        /// </summary>
        /// <value>The exception message.</value>
        [DataMember]
        public string ExceptionMessage { get; set; }
    }
}
