/*
 * Snapshot of project state: an int ProjectLockOwner, the int LastRevision and a DateTime named as
 * UTC, though nothing here enforces its Kind.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class ProjectStateDo
    {
        [DataMember]
        public int ProjectLockOwner
        {
            get;
            set;
        }

        [DataMember]
        public int LastRevision
        {
            get;
            set;
        }

        [DataMember]
        public DateTime UtcDateTime
        {
            get;
            set;
        }
    }
}
