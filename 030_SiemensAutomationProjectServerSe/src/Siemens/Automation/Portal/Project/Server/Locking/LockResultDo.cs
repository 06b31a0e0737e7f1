/*
 * Reports through the bool Accuired whether locks were obtained, and lists the LockInfoDo entries
 * returned. It lives in a different namespace than LockInfoDo, which it imports.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Locking
{
    [DataContract]
    [Serializable]
    public class LockResultDo
    {
        [DataMember]
        public bool Accuired
        {
            get;
            set;
        }

        [DataMember]
        public IEnumerable<LockInfoDo> LockInfos
        {
            get;
            set;
        }
    }
}
