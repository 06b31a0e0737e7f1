/*
 * Holds one chat message: sender and recipient names, the text, a DateTime timestamp and an int
 * id. The class is marked Serializable and with the component-model DataObject attribute instead
 * of DataContract, while each property carries DataMember.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [Serializable]
    [DataObject]
    public class ChatMessageDo
    {
        [DataMember]
        public string FromUser
        {
            get;
            set;
        }

        [DataMember]
        public string ToUser
        {
            get;
            set;
        }

        [DataMember]
        public string Text
        {
            get;
            set;
        }

        [DataMember]
        public DateTime Timestamp
        {
            get;
            set;
        }

        [DataMember]
        public int Id
        {
            get;
            set;
        }
    }
}
