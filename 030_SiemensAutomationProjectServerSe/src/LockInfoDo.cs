/*
 * Reports the lock state of one object identified by a Guid: its int Revision, a long Workspaces
 * value and three older bool flags. The Obsolete attributes make the compiler warn wherever those
 * flags are used.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class LockInfoDo
    {
        [DataMember]
        public Guid Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Obsolete only raises compiler warnings, so this flag is still a DataMember and setting
        /// or omitting it still changes what is sent.
        /// </summary>
        [DataMember]
        [Obsolete("Use Workspaces property and calculate this on your own.")]
        public bool IsHeldByThis
        {
            get;
            set;
        }

        [DataMember]
        [Obsolete("Use Workspaces property and calculate this on your own.")]
        public bool IsHeldByOthers
        {
            get;
            set;
        }

        [DataMember]
        [Obsolete("Use Revision property and calculate this on your own.")]
        public bool IsUpToDate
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
        public long Workspaces
        {
            get;
            set;
        }
    }
}
