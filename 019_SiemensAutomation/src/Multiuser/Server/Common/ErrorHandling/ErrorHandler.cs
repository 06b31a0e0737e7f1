using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common.Logging;

namespace Siemens.Automation.Multiuser.Server.Common.ErrorHandling
{
    /// <summary>
    /// The WCF error handler of a server contract: exceptions that the fault provider knows become
    /// its faults and count as handled; any other exception is logged as an error and left to
    /// WCF, which sends a general fault. Faults the service throws itself pass unchanged.
    /// </summary>
    public class ErrorHandler : IErrorHandler
    {
        private readonly Type m_ContractType;
        private readonly IFaultProvider m_FaultProvider;
        private ILog m_Log;

        public ErrorHandler(Type contractType, IFaultProvider faultProvider)
        {
            m_ContractType = contractType ?? throw new ArgumentNullException(nameof(contractType));
            m_FaultProvider = faultProvider ?? throw new ArgumentNullException(nameof(faultProvider));
        }

        [Inject]
        public ILog Log
        {
            get { return m_Log ?? NullLog.Instance; }
            set { m_Log = value; }
        }

        public bool HandleError(Exception error)
        {
            // Mono's dispatcher hands over the exception wrapped in the invocation's exception.
            error = (error as System.Reflection.TargetInvocationException)?.InnerException ?? error;
            if (error is FaultException)
            {
                return true;
            }

            if (IsKnown(error))
            {
                Log.DebugFormat("[{0}] {1}: {2}", m_ContractType.Name, error.GetType().Name, error.Message);
                return true;
            }

            Log.ErrorFormat("Unhandled error in [{0}]: {1}", m_ContractType.Name, error);
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is FaultException)
            {
                return;
            }
            m_FaultProvider.ProvideFault(error, version, ref fault);
        }

        private bool IsKnown(Exception error)
        {
            return m_FaultProvider.GetKnownErrors().Any(type => type.IsInstanceOfType(error));
        }
    }
}
