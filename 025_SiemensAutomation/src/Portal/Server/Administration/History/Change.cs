/*
 * Read-only adapter that exposes a communication-layer ChangeData record through IChange,
 * forwarding each property to the wrapped record.
 */
using System;
using Siemens.Automation.Multiuser.Administration;

namespace Siemens.Automation.Portal.Server.Administration.History
{
    public class Change : IChange
    {
        private readonly Multiuser.Communication.ChangeData m_Change;

        public Guid ObjectId
        {
            get { return m_Change.ObjectId; }
        }

        public string ObjectName
        {
            get { return m_Change.ObjectName; }
        }

        public string ObjectType
        {
            get { return m_Change.ObjectType; }
        }

        public string ChangeType
        {
            // ChangeType is turned into text with ToString on every read rather than stored.
            get { return m_Change.ChangeType.ToString(); }
        }

        public Change(Multiuser.Communication.ChangeData change)
        {
            if (change == null)
            {
                throw new ArgumentNullException("change");
            }

            // The constructor's null check lets every getter dereference m_Change without a guard.
            m_Change = change;
        }
    }
}
