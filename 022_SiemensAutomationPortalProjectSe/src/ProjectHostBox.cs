/*
 * Configures the network host for one project's service. The constructor turns the options and
 * contract configuration into a HostConfig, then passes it to the base HostBox along with the
 * service instance, the behaviors and a binding. The host path comes from the project name. The
 * endpoint list holds one entry per supported project contract version, and the security contract
 * endpoint is always added. The binding comes from the same binding type that goes into
 * HostConfig.
 */
using log4net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.Hosting;
using Siemens.Automation.Portal.Project.Server.Configuration;
using Siemens.Automation.Project.Server.ServiceContract;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;

namespace Siemens.Automation.Portal.Project.Server
{
    internal sealed class ProjectHostBox : HostBox
    {
        public ProjectHostBox(IProjectService serviceInstance, IServiceBehavior[] behaviors, Options options, ProjectContractConfiguration contractConfiguration, BindingFactory bindingFactory, ILog log)
            : base(MapOptionsToHostConfig(options, contractConfiguration), serviceInstance, behaviors, bindingFactory.GetBindingFromType(options.BindingType), log)
        {
        }

        private static HostConfig MapOptionsToHostConfig(Options options, ProjectContractConfiguration contractConfiguration)
        {
            // ToArray runs the lazy GetEndpoints iterator once, so the contract configuration is
            // queried while the host is being constructed.
            return new HostConfig(options.BindingType, options.PortNumber, PathProvider.GetProjectHostPath(options.ProjectName), GetEndpoints(contractConfiguration).ToArray(), options.EnableDebugLog);
        }

        private static IEnumerable<Endpoint> GetEndpoints(ProjectContractConfiguration contractConfiguration)
        {
            // Each version is checked on its own, so a configuration that supports only V15 and
            // V30 yields those two endpoints plus the security one.
            if (contractConfiguration.IsSupported(ProjectContractVersion.V14))
            {
                yield return new Endpoint(typeof(IProjectContractV14), PathProvider.GetProjectContractPath(ProjectContractVersion.V14));
            }
            if (contractConfiguration.IsSupported(ProjectContractVersion.V15))
            {
                yield return new Endpoint(typeof(IProjectContractV15), PathProvider.GetProjectContractPath(ProjectContractVersion.V15));
            }
            if (contractConfiguration.IsSupported(ProjectContractVersion.V30))
            {
                yield return new Endpoint(typeof(IProjectContractV30), PathProvider.GetProjectContractPath(ProjectContractVersion.V30));
            }
            yield return new Endpoint(typeof(IProjectSecurityContract), PathProvider.GetProjectSecurityContractPath());
        }
    }
}
