/*
 * Plain data holder for one change entry: its change number, the affected object's Guid, name,
 * type and kind of change.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ChangeDataRecord
    {
        public long ChangeId { get; set; }

        public Guid ObjectId { get; set; }

        public ChangeType ChangeType { get; set; }

        public string ObjectName { get; set; }

        public string ObjectType { get; set; }
    }
}
