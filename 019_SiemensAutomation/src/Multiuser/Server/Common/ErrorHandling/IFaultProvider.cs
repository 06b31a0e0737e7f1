using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;

namespace Siemens.Automation.Multiuser.Server.Common.ErrorHandling
{
    /// <summary>
    /// Turns the exceptions a server knows into the faults of its contract.
    /// </summary>
    public interface IFaultProvider
    {
        /// <summary>
        /// Sets message to the fault for error, or leaves it unchanged for an unknown error.
        /// </summary>
        void ProvideFault(Exception error, MessageVersion version, ref Message message);

        /// <summary>
        /// The exception types (and their subtypes) that ProvideFault maps.
        /// </summary>
        IEnumerable<Type> GetKnownErrors();
    }
}
