/*
 * Appending strategy: append mode 2, and the file at the path must already exist; it is opened for
 * reading and writing without truncation.
 */
using System.IO;
using System.Security;

namespace Siemens.Automation.Archiving.Private
{
  class ZipWriteableArchiveDataForAppending : ZipWriteableArchiveData
  {
    protected override int Append
    {
      get { return 2; }
    }

    public override Stream CreateStream( string fullPath )
    {
      if (!File.Exists(fullPath))
      {
        throw new IOException("The file to be edited does not exist.");
      }
      // Opened ReadWrite so the existing content can be read as well as extended.
      return File.Open(fullPath, FileMode.Open, FileAccess.ReadWrite);
    }

  }
}
