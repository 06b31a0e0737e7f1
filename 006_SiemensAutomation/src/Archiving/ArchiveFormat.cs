/*
 * Lists the archive formats; Zip is the only one, and Default is another name for it.
 */
namespace Siemens.Automation.Archiving
{
    public enum ArchiveFormat
    {
        Zip,
        Default = Zip,
    }
}
