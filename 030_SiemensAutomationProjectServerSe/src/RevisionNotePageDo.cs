/*
 * Returns one page of RevisionNoteDo entries with a HasMore flag and a long LastSyncPosition. The
 * Notes element type carries no DataContract attribute of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class RevisionNotePageDo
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

        [DataMember]
        public IEnumerable<RevisionNoteDo> Notes
        {
            get;
            set;
        }
    }
}
