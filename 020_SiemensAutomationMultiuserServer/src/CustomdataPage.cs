/*
 * Value type carrying a sequence of CustomdataRecord items together with Succeeded, HasMore and
 * LastSyncPosition values.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public struct CustomdataPage
    {
        public IEnumerable<CustomdataRecord> Records { get; set; }
        public bool Succeeded { get; set; }
        public bool HasMore { get; set; }
        public long LastSyncPosition { get; set; }
    }
}
