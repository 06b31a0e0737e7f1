/*
 * Value type for one stored custom data row; Id -1 marks a placeholder returned for a Guid that
 * has no stored data.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public struct CustomdataRecord
    {
        public CustomdataRecord(long id, Guid guid, string customData)
        {
            Id = id;
            Guid = guid;
            CustomData = customData;
        }

        public long Id { get; }

        public Guid Guid { get; }

        public string CustomData { get; set; }
    }
}
