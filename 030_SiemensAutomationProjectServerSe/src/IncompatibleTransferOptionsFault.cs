/*
 * Sealed fault data contract pairing a TransferOptionIncompatibilities value with arrays of
 * supported delta version numbers and compression strategy names; both arrays stay null unless
 * set.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public sealed class IncompatibleTransferOptionsFault
    {
        [DataMember]
        public TransferOptionIncompatibilities Incompatibilities { get; set; }
        [DataMember]
        public Int32[] SupportedDeltaVersions { get; set; }

        [DataMember]
        public String[] SupportedCompressionStrategies { get; set; }
    }
}
