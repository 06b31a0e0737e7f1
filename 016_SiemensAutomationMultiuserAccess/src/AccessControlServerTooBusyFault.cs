namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract
{
    using System.Runtime.Serialization;

    /// <summary>
    /// AccessControlServerTooBusyFault defines the fault object for a method on the server running too busy.
    /// </summary>
    [DataContract]
    public class AccessControlServerTooBusyFault
    {
        /// <summary>
        /// Gets or sets the exception message.
        /// </summary>
        /// <value>The exception message.</value>
        [DataMember]
        public string ExceptionMessage { get; set; }
    }
}
