/*
 * Fault data contract carrying two ints, WorkspaceId and MaxUploads, the second holding the upload
 * limit that applied.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class UploadOperationLimitReachedFault
    {
        [DataMember]
        public int WorkspaceId
        {
            get;
            set;
        }

        [DataMember]
        public int MaxUploads
        {
            get;
            set;
        }
    }
}
