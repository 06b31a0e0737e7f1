/*
 * Hosts the access control service by turning the command-line options into a host configuration
 * and a binding. Both go to the base hosting class together with the service instance, the
 * behaviors and the logger. The configuration carries the binding type, port, host path, one
 * contract endpoint and the debug-log flag.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Siemens.Automation.Multiuser.AccessControl.Configuration;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.Hosting;

namespace Siemens.Automation.Multiuser.AccessControl
{
    class AccessControlHostBox : HostBox
    {
        public AccessControlHostBox(IAccessControlContract serviceInstance, IServiceBehavior[] serviceBehaviors, CommandLineOptions commandLineOptions, BindingFactory bindingFactory, ILog log)
            : base(MapOptionsToHostConfig(commandLineOptions), serviceInstance, serviceBehaviors, GetBinding(commandLineOptions.BindingType, bindingFactory), log)
        {
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists.
        /// </summary>
        private static HostConfig MapOptionsToHostConfig(CommandLineOptions commandLineOptions)
        {
            return new HostConfig(commandLineOptions.BindingType, commandLineOptions.PortNumber, PathProvider.GetAccessControlHostPath(), GetEndpoints().ToArray(), commandLineOptions.EnableDebugLog);
        }

        private static System.ServiceModel.Channels.Binding GetBinding(BindingType bindingType, BindingFactory bindingFactory)
        {
            // Throws InvalidCastException if the factory returns anything other than a
            // NetTcpBinding.
            var binding = (NetTcpBinding)bindingFactory.GetBindingFromType(bindingType);
            return binding;
        }

        private static IEnumerable<Endpoint> GetEndpoints()
        {
            // Yields exactly one endpoint, for the access control contract at its contract path.
            yield return new Endpoint(typeof(IAccessControlContract), PathProvider.GetAccessControlContractPath());
        }
    }
}
