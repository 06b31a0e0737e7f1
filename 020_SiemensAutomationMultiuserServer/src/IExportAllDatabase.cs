/*
 * Returns all of a project's databases as one compressed byte array.
 */
using System.IO.Compression;
using Siemens.Automation.Multiuser.Server.Common;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IExportAllDatabase
    {
        byte[] GetCompressedBytesOfAllDatabese(string projectName);
    }
}
