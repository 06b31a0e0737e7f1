/*
 * Named numeric codes for a unique-constraint violation and a database that cannot be opened.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal enum ExceptionErrorCodes
    {
        UniqueConstraint = 19,
        CantOpen = 14,
    }
}
