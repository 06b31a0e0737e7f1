/*
 * Creation strategy: append mode 0; it refuses an existing file and creates a new one otherwise.
 */
using System.IO;
using System.Security;

namespace Siemens.Automation.Archiving.Private
{
  class ZipWriteableArchiveDataForCreation : ZipWriteableArchiveData
  {
    protected override int Append
    {
      get { return 0; }
    }

    public override Stream CreateStream( string fullPath )
    {
      // File.Create would truncate an existing file, so this check keeps an existing archive from
      // being overwritten.
      if( File.Exists( fullPath ) )
      {
        throw new IOException( "The file to be created exists already." );
      }
      return File.Create( fullPath );
    }
  }
}
