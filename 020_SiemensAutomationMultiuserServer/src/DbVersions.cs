/*
 * Named pairs of maximum project and portal database versions; the private constructor means the
 * static instances are the only ones, and PreviousVersion and CurrentVersion point at two of them.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class DbVersions
    {
        public int MaxVersionProject { get; private set; }

        public int MaxVersionPortal { get; private set; }

        private DbVersions()
        {}

        public static readonly DbVersions V14 = new DbVersions
        {
            MaxVersionProject = 7,
            MaxVersionPortal = 8
        };

        public static readonly DbVersions V15 = new DbVersions
        {
            MaxVersionProject = 12,
            MaxVersionPortal = 9
        };

        public static readonly DbVersions V15_1 = new DbVersions
        {
            MaxVersionProject = 13,
            MaxVersionPortal = 10
        };

        public static readonly DbVersions PreviousVersion = V15;
        /// <summary>
        /// Moving this field to another instance changes the pair read by everything using
        /// CurrentVersion.
        /// </summary>
        public static readonly DbVersions CurrentVersion = V15_1;
    }
}
