/*
 * Immutable name-and-message pair implementing IAlert; the constructor sets both values once and
 * they can only be read afterwards.
 */
using Siemens.Automation.Portal.Server.Administration;

namespace Siemens.Automation.Multiuser.Administration.Alerts
{
    public class Alert : IAlert
    {
        public Alert(string name, string message)
        {
            Name = name;
            Message = message;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }
    }
}
