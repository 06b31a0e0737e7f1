namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract
{
    using System.Runtime.Serialization;

    /// <summary>
    /// InvalidTransactionalFault defines the fault object for an invalid transactional operation.
    /// </summary>
    [DataContract]
    public class InvalidTransactionalFault
    {
        /// <summary>
        /// Gets or sets the exception message.
        /// </summary>
        /// <value>The exception message.</value>
        [DataMember]
        public string ExceptionMessage { get; set; }
    }
}
