/*
 * Fault data contract whose only value is the int Revision being reported.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class RevisionNotFoundFault
    {
        [DataMember]
        public int Revision
        {
            get;
            set;
        }
    }
}
