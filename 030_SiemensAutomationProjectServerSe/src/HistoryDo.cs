/*
 * Describes one history entry: an int Revision and WorkspaceId, a CustomData string and an array
 * of Guids. The array is serialized as it stands and stays null unless assigned.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class HistoryDo
    {
        [DataMember]
        public int Revision
        {
            get;
            set;
        }

        [DataMember]
        public int WorkspaceId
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
        public Guid[] Guids
        {
            get;
            set;
        }
    }
}
