namespace Siemens.Automation.Multiuser.Server.Common
{
    /// <summary>
    /// The address of a server: scheme (net.tcp, http, https), host and port.
    /// </summary>
    public interface IAddress
    {
        string Scheme { get; }

        string Host { get; }

        int Port { get; }
    }
}
