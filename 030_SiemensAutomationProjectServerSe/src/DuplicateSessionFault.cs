/*
 * Fault data contract with no members, so only its type carries meaning.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class DuplicateSessionFault
    {
    }
}
