/*
 * Declares the service that opens an archive described by an ArchiveInfo, either to create it,
 * append to it or read it. The ImplementedBy attribute holds the implementation names that the
 * service locator resolves.
 */
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Archiving
{
    [ImplementedBy("Siemens.Automation.Archiving.Base.Impl", "Siemens.Automation.Archiving.Private.ArchivingService")]
    public interface IArchivingService
    {
        IWriteableDirectory CreateNew(ArchiveInfo archiveInfo);
        IWriteableDirectory OpenAppend(ArchiveInfo archiveInfo);
        IDirectory OpenRead(ArchiveInfo archiveInfo);
    }
}
