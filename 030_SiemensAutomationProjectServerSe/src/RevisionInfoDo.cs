/*
 * Describes one revision by its int Number and a bool IsRetained flag, both serialized as data
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class RevisionInfoDo
    {
        [DataMember]
        public int Number
        {
            get;
            set;
        }

        [DataMember]
        public bool IsRetained
        {
            get;
            set;
        }
    }
}
