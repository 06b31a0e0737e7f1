/*
 * Fault data contract carrying a single Message string as its payload.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class RevisionAccessFault
    {
        [DataMember]
        public string Message
        {
            get;
            set;
        }
    }
}
