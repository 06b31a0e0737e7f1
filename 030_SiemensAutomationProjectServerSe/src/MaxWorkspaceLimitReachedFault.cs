/*
 * Fault data contract whose only serialized value is the int Limit it reports.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class MaxWorkspaceLimitReachedFault
    {
        [DataMember]
        public int Limit
        {
            get;
            set;
        }
    }
}
