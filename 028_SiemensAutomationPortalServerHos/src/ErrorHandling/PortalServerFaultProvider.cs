/*
 * Turns selected server exceptions into typed fault messages and reports which exception types it
 * handles. A whitelist maps exception types to message builders. It starts empty and is filled
 * only when Initialize runs, which Ninject does after construction, so ProvideFault and
 * GetKnownErrors see no entries before then. ArgumentException maps to an invalid-argument fault,
 * and both busy exceptions map to a server-too-busy fault.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using JetBrains.Annotations;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Portal.Server.Host.ErrorHandling
{
    internal class PortalServerFaultProvider : IFaultProvider, IInitializable
    {
        /// <summary>
        /// Keys are exception types matched by instance check, so each entry also covers derived
        /// exception types.
        /// </summary>
        private readonly Dictionary<Type, Func<Exception, MessageVersion, Message>> m_Whitelist;

        public PortalServerFaultProvider()
        {
            m_Whitelist = new Dictionary<Type, Func<Exception, MessageVersion, Message>>();
        }

        public void Initialize()
        {
            // Dictionary.Add throws on a duplicate key, so a second Initialize call fails on this
            // first line.
            m_Whitelist.Add(typeof(ArgumentException), CreateInvalidArgumentMessage);
            m_Whitelist.Add(typeof(DatabaseBusyException), CreateServerTooBusyMessage);
            m_Whitelist.Add(typeof(ServerTooBusyException), CreateServerTooBusyMessage);
        }

        public void ProvideFault([NotNull] Exception error, MessageVersion version, ref Message message)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            // Every matching entry overwrites message, so when several types match, the
            // later-enumerated one wins. With no match, message keeps the value passed in. For
            // example, an ArgumentNullException is an ArgumentException, so it gets the
            // invalid-argument fault.
            foreach (var whiteListElement in m_Whitelist.Where(item => item.Key.IsInstanceOfType(error)))
            {
                message = whiteListElement.Value(error, version);
            }
        }

        /// <summary>
        /// Exposes the live key collection, which is empty until Initialize has run.
        /// </summary>
        public IEnumerable<Type> GetKnownErrors()
        {
            return m_Whitelist.Keys;
        }

        /// <summary>
        /// Copies both the exception's full type name and its message into the fault, which is sent
        /// with the invalid-argument action.
        /// </summary>
        private Message CreateInvalidArgumentMessage(Exception error, MessageVersion version)
        {
            MessageFault fault = new FaultException<InvalidPortalArgumentFault>(
                new InvalidPortalArgumentFault()
                {
                    ExceptionType = error.GetType().FullName,
                    ExceptionMessage = error.Message
                }).CreateMessageFault();



            return Message.CreateMessage(
                    version,
                    fault,
                    FaultActions.InvalidArgumentAction);
        }

        /// <summary>
        /// Only the exception message is carried here, not its type. The same builder serves
        /// DatabaseBusyException and ServerTooBusyException.
        /// </summary>
        private static Message CreateServerTooBusyMessage(Exception error, MessageVersion version)
        {
            MessageFault fault = new FaultException<PortalServerTooBusyFault>(
                new PortalServerTooBusyFault
                {
                    ExceptionMessage = error.Message
                }).CreateMessageFault();

            return Message.CreateMessage(
                    version,
                    fault,
                    FaultActions.ServerTooBusyAction);
        }
    }
}
