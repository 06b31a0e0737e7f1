/*
 * Turns service exceptions into typed SOAP faults. Initialize registers one message factory per
 * exception type. ProvideFault runs the factories whose type matches the thrown exception and
 * replaces the reply message, and GetKnownErrors reports the registered types. Initialize must run
 * before any fault is provided, or no exception is mapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Ninject;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Multiuser.AccessControl.ErrorHandling
{
    /// <summary>
    /// Only exception types listed here become typed faults, sent with the fault actions the
    /// access-control contract declares. Any other exception leaves the message as it was.
    /// </summary>
    internal class AccessControlServerFaultProvider : IFaultProvider, IInitializable
    {
        /// <summary>
        /// Keyed by exception type. Dictionary.Add rejects a duplicate key, so a second call to
        /// Initialize throws ArgumentException.
        /// </summary>
        private readonly Dictionary<Type, Func<Exception, MessageVersion, Message>> m_Whitelist = new Dictionary<Type, Func<Exception, MessageVersion, Message>>();

        /// <summary>
        /// The whitelist is filled in Initialize, which runs after construction under Ninject.
        /// </summary>
        public void Initialize()
        {
            m_Whitelist.Add(typeof(ArgumentException), CreateInvalidArgumentMessage);
            m_Whitelist.Add(typeof(DatabaseBusyException), CreateServerTooBusyMessage);
            m_Whitelist.Add(typeof(ServerTooBusyException), CreateServerTooBusyMessage);
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message message)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            // IsInstanceOfType also matches subclasses, so an ArgumentNullException uses the
            // ArgumentException entry. If several keys match, each factory runs and the message
            // from the last one enumerated is kept.
            foreach (var whiteListElement in m_Whitelist.Where(item => item.Key.IsInstanceOfType(error)))
            {
                message = whiteListElement.Value(error, version);
            }
        }

        /// <summary>
        /// Returns the live key collection, which is empty before Initialize runs.
        /// </summary>
        public IEnumerable<Type> GetKnownErrors()
        {
            return m_Whitelist.Keys;
        }

        /// <summary>
        /// The client receives the exception's full type name and its message.
        /// </summary>
        private static Message CreateInvalidArgumentMessage(Exception error, MessageVersion version)
        {
            MessageFault fault = new FaultException<InvalidAccessControlArgumentFault>(
                new InvalidAccessControlArgumentFault
                {
                    ExceptionType = error.GetType().FullName,
                    ExceptionMessage = error.Message
                }).CreateMessageFault();

            return Message.CreateMessage(version, fault, FaultActions.InvalidArgumentAction);
        }

        /// <summary>
        /// Shared by both busy exception types; only the message is sent, not the type.
        /// </summary>
        private static Message CreateServerTooBusyMessage(Exception error, MessageVersion version)
        {
            MessageFault fault = new FaultException<AccessControlServerTooBusyFault>(
                new AccessControlServerTooBusyFault
                {
                    ExceptionMessage = error.Message
                }).CreateMessageFault();

            return Message.CreateMessage(version, fault, FaultActions.ServerTooBusyAction);
        }
    }
}
