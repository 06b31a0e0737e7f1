namespace Siemens.Automation.Multiuser.Server.Common.Configuration
{
    /// <summary>
    /// Where the access-control server of this repository server is reached; filled in when the
    /// access-control process has started and passed on to each project server.
    /// </summary>
    public class AccessControlServerSettings
    {
        public int AccessControlServerPortNumber { get; set; }

        public string ServerUri { get; set; }
    }
}
