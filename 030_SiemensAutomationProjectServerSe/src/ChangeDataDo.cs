/*
 * Describes one changed object in a change feed by its Guid, the kind of change, and its name and
 * type as plain strings.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataContract]
    public class ChangeDataDo
    {
        [DataMember]
        public Guid ObjectId
        {
            get;
            set;
        }

        /// <summary>
        /// The property shares its name with its type, which C# allows.
        /// </summary>
        [DataMember]
        public ChangeType ChangeType
        {
            get;
            set;
        }

        [DataMember]
        public string ObjectName
        {
            get;
            set;
        }

        [DataMember]
        public string ObjectType
        {
            get;
            set;
        }
    }
}
