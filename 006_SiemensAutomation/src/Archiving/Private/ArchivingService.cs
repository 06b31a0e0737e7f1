/*
 * Maps an ArchiveInfo to a concrete archive object by its ArchiveFormat. Only Zip is handled: a
 * ZipCreator is returned for new or appended archives and a ZipExtractor for reading. Each method
 * throws ArgumentNullException for a null info and ArgumentOutOfRangeException for any other
 * format.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Archiving.Private
{
  internal sealed class ArchivingService : IArchivingService
  {
    #region IArchivingService Members

    IWriteableDirectory IArchivingService.CreateNew( ArchiveInfo archiveInfo )
    {
      if (archiveInfo == null)
        throw new ArgumentNullException("archiveInfo");

      switch( archiveInfo.ArchiveFormat )
      {
        case ArchiveFormat.Zip:
          // Creation strategy: native append mode 0, and the target file must not exist yet.
          return new ZipCreator(archiveInfo, new ZipWriteableArchiveDataForCreation() );
        default:
          throw new ArgumentOutOfRangeException( "archiveInfo", 
            string.Format( "Unexpected archive format value: {0}", archiveInfo.ArchiveFormat ) );
      }
    }

    IWriteableDirectory IArchivingService.OpenAppend( ArchiveInfo archiveInfo )
    {
      if( archiveInfo == null )
        throw new ArgumentNullException( "archiveInfo" );

      switch( archiveInfo.ArchiveFormat )
      {
        case ArchiveFormat.Zip:
          // Appending strategy: native append mode 2, and the file must already exist; otherwise
          // this is the same as CreateNew.
          return new ZipCreator(archiveInfo, new ZipWriteableArchiveDataForAppending() );
        default:
          throw new ArgumentOutOfRangeException( "archiveInfo", 
            string.Format( "Unexpected archive format value: {0}", archiveInfo.ArchiveFormat ) );
      }
    }

    IDirectory IArchivingService.OpenRead( ArchiveInfo archiveInfo )
    {
      if( archiveInfo == null )
        throw new ArgumentNullException( "archiveInfo" );

      switch( archiveInfo.ArchiveFormat )
      {
        case ArchiveFormat.Zip:
          // Reading passes the info straight to the extractor with no strategy object.
          return new ZipExtractor(archiveInfo);
        default:
          throw new ArgumentOutOfRangeException( "archiveInfo",
            string.Format( "Unexpected archive format value: {0}", archiveInfo.ArchiveFormat ) );
      }
    }

    #endregion
  }
}
