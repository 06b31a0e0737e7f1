/*
 * Contract for writing database files supplied as one stream.
 */
using System.IO;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IDatabaseFileAccess
    {
        void PutDatabaseFiles(Stream stream);
    }
}
