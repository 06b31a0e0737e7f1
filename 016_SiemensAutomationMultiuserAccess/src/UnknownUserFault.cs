namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract
{
    using System.Runtime.Serialization;

    /// <summary>
    /// UnknownUserFault defines the fault object for a method using an invalid argument.
    /// </summary>
    [DataContract]
    public class UnknownUserFault
    {
        /// <summary>
        /// Gets or sets the exception message.
        /// </summary>
        /// <value>The exception message.</value>
        [DataMember]
        public string ExceptionMessage { get; set; }
    }
}
