/*
 * Holds one custom-data record: a long Id, a Guid and the data itself as a single string, all
 * three exposed as serialized data members.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class CustomdataDo
    {
        [DataMember]
        public long Id
        {
            get;
            set;
        }

        [DataMember]
        public Guid Guid
        {
            get;
            set;
        }

        [DataMember]
        public string Customdata
        {
            get;
            set;
        }
    }
}
