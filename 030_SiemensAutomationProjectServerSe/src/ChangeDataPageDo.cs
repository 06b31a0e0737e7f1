/*
 * Holds one page of ChangeDataDo entries with a HasMore flag and a long LastSyncPosition, and
 * nothing here checks that the flag or position agree with the entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class ChangeDataPageDo
    {
        [DataMember]
        public bool HasMore
        {
            get;
            set;
        }

        [DataMember]
        public long LastSyncPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        [DataMember]
        public IEnumerable<ChangeDataDo> Changes
        {
            get;
            set;
        }
    }
}
