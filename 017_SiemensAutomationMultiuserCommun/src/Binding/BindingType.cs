namespace Siemens.Automation.Multiuser.Communication.Common.Binding
{
    /// <summary>
    /// The transport a server is reached by. Several names stand for one transport: the command
    /// line and the configuration use NetTcp, NetTcpBinding and BasicIpBinding for net.tcp (whose
    /// project servers each take a port of their own), and Http and HttpWindowsAuthBinding for
    /// http.
    /// </summary>
    public enum BindingType
    {
        NetTcp = 0,
        NetTcpBinding = NetTcp,
        BasicIpBinding = NetTcp,
        Http = 1,
        HttpWindowsAuthBinding = Http,
        Https = 2,
    }

    public static class BindingTypeExtensions
    {
        /// <summary>
        /// The URI scheme of the transport: net.tcp, http or https.
        /// </summary>
        public static string ToScheme(this BindingType bindingType)
        {
            switch (bindingType)
            {
                case BindingType.NetTcp:
                    return "net.tcp";
                case BindingType.Http:
                    return "http";
                case BindingType.Https:
                    return "https";
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(bindingType), bindingType, "Unknown binding type.");
            }
        }
    }
}
