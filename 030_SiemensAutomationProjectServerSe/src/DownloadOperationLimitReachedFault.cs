/*
 * Fault data contract carrying two ints, WorkspaceId and MaxDownloadNumber, so the receiver can
 * see which limit applied.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class DownloadOperationLimitReachedFault
    {
        [DataMember]
        public int WorkspaceId
        {
            get;
            set;
        }

        [DataMember]
        public int MaxDownloadNumber
        {
            get;
            set;
        }
    }
}
