/*
 * Returns lock states as a LockInfoDo array plus a long JournalPosition, a Succeed flag and a
 * HasMore flag. The array stays null unless assigned, and nothing here ties HasMore or
 * JournalPosition to its length.
 */
using System;
using System.Runtime.Serialization;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class LockSyncResultDo
    {
        [DataMember]
        public LockInfoDo[] LockInfos
        {
            get;
            set;
        }

        [DataMember]
        public long JournalPosition
        {
            get;
            set;
        }

        [DataMember]
        public bool Succeed
        {
            get;
            set;
        }

        [DataMember]
        public bool HasMore
        {
            get;
            set;
        }
    }
}
