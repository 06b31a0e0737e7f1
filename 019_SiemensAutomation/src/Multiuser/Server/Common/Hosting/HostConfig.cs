using System;
using Siemens.Automation.Multiuser.Communication.Common.Binding;

namespace Siemens.Automation.Multiuser.Server.Common.Hosting
{
    /// <summary>
    /// Where and how a HostBox offers its service: transport, port, host path and endpoints. In
    /// debug mode faults carry the exception details.
    /// </summary>
    public sealed class HostConfig
    {
        public HostConfig(BindingType bindingType, int portNumber, string hostPath, Endpoint[] endpoints, bool isDebugMode)
        {
            BindingType = bindingType;
            PortNumber = portNumber;
            HostPath = hostPath ?? throw new ArgumentNullException(nameof(hostPath));
            Endpoints = endpoints ?? throw new ArgumentNullException(nameof(endpoints));
            IsDebugMode = isDebugMode;
        }

        public BindingType BindingType { get; }

        public int PortNumber { get; }

        public string HostPath { get; }

        public Endpoint[] Endpoints { get; }

        public bool IsDebugMode { get; }
    }
}
