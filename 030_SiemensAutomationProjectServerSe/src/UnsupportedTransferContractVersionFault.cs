/*
 * Sealed fault data contract listing the supported versions as an int array, which stays null
 * unless assigned.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public sealed class UnsupportedTransferContractVersionFault
    {
        [DataMember]
        public Int32[] SupportedVersions
        {
            get;
            set;
        }
    }
}
