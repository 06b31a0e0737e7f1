/*
 * Brings the history database to version 9 by turning the JSON stored in ChangeData.CustomData
 * into three real columns. After adding ChangeType, ObjectName and ObjectType, Execute loads every
 * non-null CustomData keyed by ChangeId, fills the new columns block by block through
 * PopulateColumns, which feeds the output of ParseJson to the three Get helpers, and finally
 * clears CustomData in every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Siemens.Automation.Multiuser.Server.Common.Utilities;

namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    internal class HistoryDatabaseUpgradeStepV9 : HistoryDatabaseUpgradeStep
    {
        public override int ResultingVersion => 9;

        /// <summary>
        /// Order matters: the columns are added before any UPDATE names them, and CustomData is
        /// cleared only after every block has been written. Rows whose CustomData is NULL are never
        /// touched by PopulateColumns, so they keep ChangeType 0 and NULL name and type.
        /// </summary>
        public override void Execute(IQueryExecutor queryExecutor)
        {
            // New columns are declared
            queryExecutor.ExecuteNonQuery("ALTER TABLE ChangeData ADD COLUMN ChangeType INTEGER DEFAULT 0;");
            queryExecutor.ExecuteNonQuery("ALTER TABLE ChangeData ADD COLUMN ObjectName TEXT;");
            queryExecutor.ExecuteNonQuery("ALTER TABLE ChangeData ADD COLUMN ObjectType TEXT;");

            // Collect existing custom data for conversions. Custom data was stored as JSON.
            var customData = queryExecutor
                                .ExecuteReader("SELECT ChangeId, CustomData FROM ChangeData WHERE CustomData IS NOT NULL;")
                                .ToDictionary(reader => Convert.ToInt64(reader["ChangeId"]), reader => Convert.ToString(reader["CustomData"]));

            // Go through all records in blocks of a certain size, to avoid an "SQL logic error", which is
            // ultimately caused by some internal stack size limitation, i.e. too complicated query
            foreach (var block in customData.Keys.ToArray().SplitIntoSegments(499))
            {
                // Each block of up to 499 ids becomes one batched script with two text parameters
                // per row, so a full block carries 998 parameters.
                PopulateColumns(queryExecutor, customData, block);
            }

            // CustomData is cleaned up
            queryExecutor.ExecuteNonQuery("UPDATE ChangeData SET CustomData = NULL;");
        }

        /// <summary>
        /// Returns null both for a NULL column and for text that is not valid JSON, so a malformed
        /// record ends up with ChangeType Unknown and NULL name and type instead of aborting the
        /// upgrade.
        /// </summary>
        public JObject ParseJson(string json)
        {
            if (json == null)
                return null;

            try
            {
                return JObject.Parse(json);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return null;
            }
        }

        public ChangeType GetChangeType(JObject json)
        {
            if (json == null) 
                return ChangeType.Unknown;

            // Matching is exact and case-sensitive: "Edit" gives Edit, while "edit", a missing
            // MarkReason or any other value gives Unknown.
            switch (json["MarkReason"]?.ToString())
            {
                case "User":
                    return ChangeType.User;
                case "Create":
                    return ChangeType.Create;
                case "Delete":
                    return ChangeType.Delete;
                case "Edit":
                    return ChangeType.Edit;
            }
            return ChangeType.Unknown;
        }

        /// <summary>
        /// A null object or a missing key both yield null, which is then written as the column
        /// value.
        /// </summary>
        public string GetObjectName(JObject json)
        {
            return json?["CoreObjectName"]?.ToString();
        }

        public string GetObjectType(JObject json)
        {
            return json?["ObjectType"]?.ToString();
        }

        public void PopulateColumns(IQueryExecutor queryExecutor, IDictionary<long, string> customData, ArraySegment<long> changeIds)
        {
            var query = new System.Text.StringBuilder();
            var index = 0L;
            var parameters = new List<QueryParameter>();
            foreach (var changeId in changeIds)
            {
                // When called from Execute the lookup cannot miss, since every id in the segment
                // came from the dictionary's keys.
                var json = ParseJson(customData[changeId]);

                var changeType = GetChangeType(json);
                var objectName = GetObjectName(json);
                var objectType = GetObjectType(json);

                parameters.Add(new QueryParameter
                {
                    Name = $"ObjectName{index}",
                    Value = objectName
                });

                parameters.Add(new QueryParameter
                {
                    Name = $"ObjectType{index}",
                    Value = objectType
                });

                query.Append(
                    $"UPDATE ChangeData " +
                    $"SET ChangeType = {(int) changeType}, " +
                    $" ObjectName = @ObjectName{index}, " +
                    $" ObjectType = @ObjectType{index}  " +
                    $"WHERE ChangeId = {changeId};");
                index++;
            }
            queryExecutor.ExecuteNonQuery(query.ToString(), parameters.ToArray());
        }
    }
}
