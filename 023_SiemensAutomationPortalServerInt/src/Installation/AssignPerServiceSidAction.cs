/*
 * Runs sc with sidtype restricted for the product's service, giving that service a restricted
 * per-service SID.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using Multiuser.Server.Common;

    internal class AssignPerServiceSidAction : ExternalAction
    {
        public AssignPerServiceSidAction(IFeedback feedback) : base(feedback, "sc", " sidtype " + ProductInfo.ServiceName + " restricted", string.Empty, true)
        {
        }
    }
}
