namespace Siemens.Automation.Multiuser.Server.Common.PerformanceMonitoring
{
    /// <summary>
    /// The counters of the "TIA-Portal Project Server" category, one instance per project.
    /// </summary>
    public static class ProjectCounterNames
    {
        public const string NumberOfLocalSessions = "# of local sessions";
        public const string IsProjectLocked = "Is project locked";
        public const string JournalNumberOfRecords = "Journal # of records";
        public const string BytesUploadedPerSecond = "# of bytes uploaded per second";
        public const string ProjectSizeInBytes = "project size in bytes";
        public const string BytesTransferred = "# of bytes transferred";
        public const string CallsPerSecond = "# of calls per second";

        public static string[] GetAllCounterNames()
        {
            return new[]
            {
                NumberOfLocalSessions, IsProjectLocked, JournalNumberOfRecords, BytesUploadedPerSecond,
                ProjectSizeInBytes, BytesTransferred, CallsPerSecond,
            };
        }
    }
}
