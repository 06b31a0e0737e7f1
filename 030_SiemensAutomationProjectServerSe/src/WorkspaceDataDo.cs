/*
 * Describes a workspace: its int id, the WorkspaceInitDataDo it was set up with, a CustomData
 * string, and the current and previous revision numbers. InitData's type has no DataContract
 * attribute and is marked only Serializable, so a data contract serializer handles it by its
 * fields.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    [Serializable]
    public sealed class WorkspaceDataDo
    {
        [DataMember]
        public int WorkspaceId
        {
            get;
            set;
        }

        [DataMember]
        public WorkspaceInitDataDo InitData
        {
            get;
            set;
        }

        [DataMember]
        public string CustomData
        {
            get;
            set;
        }

        [DataMember]
        public int Revision
        {
            get;
            set;
        }

        [DataMember]
        public int PreviousRevision
        {
            get;
            set;
        }
    }
}
