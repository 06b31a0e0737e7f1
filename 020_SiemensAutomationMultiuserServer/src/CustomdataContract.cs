/*
 * Declares two contracts over custom-data records, addressed both by a long id and by a Guid.
 * ICustomdataDataAccess covers direct storage, with counts, id bounds and cleanup.
 * ICustomdataPageProvider adds Initialize and GetNext for paged reading.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface ICustomdataDataAccess
    {
        long Add(CustomdataRecord record);
        long Add(CustomdataRecord[] customdataRecords);

        global::System.Collections.Generic.IEnumerable<CustomdataRecord> GetAll();
        /// <summary>
        /// Reads a run of records starting at id, sized by numberOfRecords; GetLowestRecordId and
        /// GetLatestRecordId give the id range.
        /// </summary>
        CustomdataRecord[] GetFrom(long id, int numberOfRecords);

        global::System.Collections.Generic.IEnumerable<CustomdataRecord> GetNewerThan(long id);

        CustomdataRecord[] Get(Guid guid);
        CustomdataRecord[] Get(global::System.Collections.Generic.IReadOnlyCollection<Guid> guids);

        void RemoveAllBy(Guid guid);
        void RemoveAllBy(long id);

        void CleanUp();

        long GetTotalNumber();

        long GetLatestRecordId();
        long GetLowestRecordId();

        void BatchRemove(CustomdataRecord[] records);
    }

    public interface ICustomdataPageProvider
    {
        long Add(CustomdataRecord record);
        long Add(CustomdataRecord[] guidCustomDataPairs);

        CustomdataRecord[] Get(Guid guid);
        global::System.Collections.Generic.IReadOnlyList<CustomdataRecord> Get(global::System.Collections.Generic.IReadOnlyCollection<Guid> guids);

        void Initialize();
        global::System.Collections.Generic.IEnumerable<CustomdataRecord> GetNewerThan(long id);
        /// <summary>
        /// Returns the page that follows currentId, the paged counterpart to GetNewerThan.
        /// </summary>
        CustomdataPage GetNext(long currentId);

        void RemoveAllBy(Guid guid);

        void BatchRemove(CustomdataRecord[] customData);
    }
}
