/*
 * Returns a page of CustomdataDo records with a Succeeded flag, a HasMore flag and a long
 * LastSyncPosition. The two flags are independent values, so a consumer must check Succeeded apart
 * from HasMore.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class CustomdataPageDo
    {
        [DataMember]
        public IEnumerable<CustomdataDo> Records
        {
            get;
            set;
        }

        [DataMember]
        public bool Succeeded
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

        [DataMember]
        public long LastSyncPosition
        {
            get;
            set;
        }
    }
}
