namespace Siemens.Automation.Multiuser.Communication.Common
{
    /// <summary>
    /// The versions of the project server contract (IProjectContractV14, V15, V30).
    /// </summary>
    public static class ProjectContractVersion
    {
        public const int V14 = 14;
        public const int V15 = 15;
        public const int V30 = 30;
    }
}
