/*
 * Extends the read view of an archive directory so that files and sub-directories can be created
 * and deleted. Creation returns writeable handles, optionally stamped with a last-modified time,
 * and content and nested entries are added through those handles.
 */
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Archiving
{
    [ImplementedBy("Siemens.Automation.Archiving.WriteOnly.Impl", "Siemens.Automation.Archiving.Private.ZipCreator")]
    public interface IWriteableDirectory : IDirectory
    {
        IWriteableFile CreateFile(string fileName);
        IWriteableFile CreateFile(string fileName, System.DateTime lastModifiedTime);
        IWriteableDirectory CreateDirectory(string directoryName);
        IWriteableDirectory CreateDirectory(string directoryName, System.DateTime lastModifiedTime);
        void DeleteDirectory(string directoryName);
        void DeleteFile(string fileName);
    }
}
