using System;

namespace Siemens.Automation.Multiuser.Server.Common.Hosting
{
    /// <summary>
    /// One service endpoint: the contract and its path relative to the host path.
    /// </summary>
    public sealed class Endpoint
    {
        public Endpoint(Type contractType, string path)
        {
            ContractType = contractType ?? throw new ArgumentNullException(nameof(contractType));
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public Type ContractType { get; }

        public string Path { get; }
    }
}
