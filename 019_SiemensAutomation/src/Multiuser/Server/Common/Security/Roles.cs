/*
 * Names three roles as string constants and returns all of them together as one array.
 */
namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    public static class Roles
    {
        public const string Manager = "Manager";
        public const string Contributor = "Contributor";
        public const string Member = "Member";

        public static string[] GetAll()
        {
            // Each call builds a new array, so a caller that changes it does not affect other
            // callers.
            return new[] { Roles.Manager, Roles.Contributor, Roles.Member };
        }
    }
}
