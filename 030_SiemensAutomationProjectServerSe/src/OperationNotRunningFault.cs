/*
 * Fault data contract without members, so the fault type alone conveys the condition.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class OperationNotRunningFault
    {
    }
}
