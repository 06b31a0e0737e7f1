using System.Collections.Generic;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Chat
{
    /// <summary>
    /// The chat of the project's users.
    /// </summary>
    internal interface IChatServer
    {
        /// <summary>
        /// Returns the id the message got.
        /// </summary>
        int Put(ChatMessageDo message);

        /// <summary>
        /// The messages after fromId that the user may read.
        /// </summary>
        IEnumerable<ChatMessageDo> Get(int fromId, string user);
    }
}
