/*
 * Carries the same five members as WorkspaceDataDo plus a Guid CustomdataChangeTicket. It is a
 * separate sealed type, not a subclass, because WorkspaceDataDo is itself sealed. The two share no
 * code, so a change to one must be copied to the other by hand.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    [Serializable]
    public sealed class WorkspaceDataDoV15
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

        [DataMember]
        public Guid CustomdataChangeTicket
        {
            get;
            set;
        }
    }
}
