/*
 * Fault data contract carrying two serialized values, an int WorkspaceId and a Path string, and no
 * other state.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class DeltaPathTooLongFault
    {
        [DataMember]
        public int WorkspaceId
        {
            get;
            set;
        }

        [DataMember]
        public string Path
        {
            get;
            set;
        }
    }
}
