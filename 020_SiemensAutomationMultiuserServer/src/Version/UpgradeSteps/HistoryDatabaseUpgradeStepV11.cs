/*
 * Brings the history database to version 11 by moving the ObjectName and ObjectType texts of
 * ChangeData into a shared Strings table and rebuilding ChangeData to store ids into that table
 * instead. The whole migration is one multi-statement script sent through a single ExecuteNonQuery
 * call, and its steps depend on each other in order.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps
{
    internal class HistoryDatabaseUpgradeStepV11 : HistoryDatabaseUpgradeStep
    {
        public override int ResultingVersion => 11;

        public override void Execute(IQueryExecutor queryExecutor)
        {
            // Strings must be filled before the copy, because the copy looks ids up by text, and
            // the rename must come before the new CREATE because both tables use the name
            // ChangeData. INSERT OR IGNORE with the UNIQUE column stores each distinct text once,
            // so a row with name "Valve" and type "Valve" gets the same id in both columns, and
            // each join matches at most one row, so no change is duplicated. LEFT JOIN keeps rows
            // whose text is NULL, giving them a NULL id. Columns not listed, such as CustomData,
            // are not carried into the new table.
            queryExecutor.ExecuteNonQuery(@"
                    -- Create Strings table
                    CREATE TABLE Strings (
                        StringId INTEGER PRIMARY KEY NOT NULL, 
                        String TEXT UNIQUE NOT NULL
                    );

                    -- Copy ObjectName/ObjectType string values into Strings table

                    INSERT OR IGNORE INTO Strings (String) 
                        SELECT ObjectName FROM ChangeData WHERE ObjectName IS NOT NULL;

                    INSERT OR IGNORE INTO Strings (String) 
                        SELECT ObjectType FROM ChangeData WHERE ObjectType IS NOT NULL;

                    -- Rename ChangeData table                     
                    ALTER TABLE ChangeData RENAME TO ChangeDataOld;

                    -- Create new ChangeData table
                    CREATE TABLE ChangeData (
                        ChangeId INTEGER NOT NULL PRIMARY KEY, 
                        Revision INTEGER, 
                        GuidId INTEGER, 
                        ChangeType INTEGER DEFAULT 0, 
                        ObjectNameId INTEGER, 
                        ObjectTypeId INTEGER, 
                        FOREIGN KEY (Revision) REFERENCES History(Revision),
                        FOREIGN KEY (GuidId) REFERENCES Guids(GuidId),  
                        FOREIGN KEY (ObjectNameId) REFERENCES Strings(StringId), 
                        FOREIGN KEY (ObjectTypeId) REFERENCES Strings(StringId)  
                    );


                    -- Copy data from the old to the new ChangeData table
                    -- Instead of ObjectName/ObjectType insert ids referencing entires in the Strings table

                    INSERT INTO ChangeData (ChangeId, Revision, GuidId, ChangeType, ObjectNameId, ObjectTypeId)
                        SELECT ChangeId, Revision, GuidId, ChangeType, ObjectNameStrings.StringId, ObjectTypeStrings.StringId
                        FROM ChangeDataOld
                            LEFT JOIN Strings AS ObjectNameStrings ON ObjectNameStrings.String = ChangeDataOld.ObjectName
                            LEFT JOIN Strings AS ObjectTypeStrings ON ObjectTypeStrings.String = ChangeDataOld.ObjectType;               
                   
                    -- Drop old table
                    DROP TABLE ChangeDataOld;                        
                ");
        }
    }
}
