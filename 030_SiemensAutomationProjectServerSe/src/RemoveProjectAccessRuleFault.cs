/*
 * Fault data contract with no members, so the type itself is the message.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class RemoveProjectAccessRuleFault
    {
    }
}
