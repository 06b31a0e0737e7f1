/*
 * Hosts a one-endpoint test service over NetTcp in the test process through HostBox, calls it
 * through a client channel, and checks that errors come back as typed faults only when a fault
 * provider maps them, and that the port is held while open and free after Close. CreateHostBox and
 * Call are used together: the first builds the host for endpoint "Test" under "TestHost" on a
 * port, the second opens a channel to the net.tcp address built from the same names on 127.0.0.1.
 * An exception thrown by the service passes through ErrorHandlerBehavior and ErrorHandler to an
 * IFaultProvider, which may replace the reply message. A theory also checks the binding class and
 * scheme for each binding type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Multiuser.Server.Common.Hosting;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Multiuser.Server.Common.Security.Audit;
using Ninject.Activation;
using Xunit;

namespace Siemens.Automation.Tests.ServerCommon
{
    /// <summary>
    /// Detail type of the typed fault; the client reads Message back from fault.Detail.
    /// </summary>
    [DataContract(Namespace = "http://tests.example/servercommon")]
    public class TestArgumentFault
    {
        [DataMember]
        public string Message { get; set; }
    }

    [ServiceContract(Namespace = "http://tests.example/servercommon")]
    public interface ITestService
    {
        [OperationContract]
        string Echo(string text);

        /// <summary>
        /// Declaring the fault lets the client turn the reply into
        /// FaultException&lt;TestArgumentFault&gt;; an undeclared detail would reach it only as a
        /// plain FaultException.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(TestArgumentFault))]
        void Fail(string message);

        [OperationContract]
        string WhoAmI();
    }

    /// <summary>
    /// HostBox is given a ready TestService object, which WCF hosts only in Single mode; one object
    /// then serves every call, and with Multiple concurrency calls may run in parallel, which is
    /// harmless as it has no fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TestService : ITestService
    {
        public string Echo(string text) => text;

        /// <summary>
        /// A plain ArgumentException, not a FaultException, so what the client receives depends
        /// only on the installed fault provider.
        /// </summary>
        public void Fail(string message) => throw new ArgumentException(message);

        public string WhoAmI()
        {
            // Reports the principal set for the current call as its name, a bar and True or False
            // for the Manager role, so the result depends on which behaviors the host box was
            // given.
            var principal = Thread.CurrentPrincipal;
            return principal.Identity.Name + "|" + principal.IsInRole("Manager");
        }
    }

    /// <summary>
    /// Maps ArgumentException to TestArgumentFault, the way the servers' fault providers map their
    /// known exceptions.
    /// </summary>
    internal sealed class TestFaultProvider : IFaultProvider
    {
        /// <summary>
        /// Only ArgumentException is converted: ArgumentException("bad name") becomes a fault whose
        /// detail Message is "bad name"; for any other error the message is left as passed in.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message message)
        {
            if (error is ArgumentException)
            {
                var fault = new FaultException<TestArgumentFault>(new TestArgumentFault { Message = error.Message }).CreateMessageFault();
                message = Message.CreateMessage(version, fault, "http://tests.example/servercommon/ITestService/FailTestArgumentFaultFault");
            }
        }

        public IEnumerable<Type> GetKnownErrors() => new[] { typeof(ArgumentException) };
    }

    internal static class Ports
    {
        /// <summary>
        /// Probes by binding a listener on all addresses; Start throws SocketException when the
        /// port is taken, and the listener is stopped at once so the probe itself does not keep the
        /// port.
        /// </summary>
        public static bool IsFree(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    public class HostingTests
    {
        internal static HostBox CreateHostBox(int port, params IServiceBehavior[] behaviors)
        {
            var config = new HostConfig(BindingType.NetTcp, port, "TestHost", new[] { new Endpoint(typeof(ITestService), "Test") }, isDebugMode: false);
            // Call builds its client binding from the same factory and binding type, so both sides
            // use the same binding settings.
            var binding = new BindingFactory().GetBindingFromType(BindingType.NetTcp);
            return new HostBox(config, new TestService(), behaviors, binding, NullLog.Instance);
        }

        internal static T Call<T>(int port, Func<ITestService, T> call)
        {
            var factory = new ChannelFactory<ITestService>(new BindingFactory().GetBindingFromType(BindingType.NetTcp),
                                                           new EndpointAddress($"net.tcp://127.0.0.1:{port}/TestHost/Test"));
            try
            {
                return call(factory.CreateChannel());
            }
            finally
            {
                // Abort tears down the factory and its channel at once, whether the call returned
                // or threw, skipping the graceful close that could itself throw after a fault.
                factory.Abort();
            }
        }

        [Fact]
        public void HostBoxServesOnNetTcpMapsFaultsAndFreesThePort()
        {
            int port = TestPlaces.GetFreePort();
            var faultProvider = new TestFaultProvider();
            // The behaviors the servers bind: the error handler and the security audit.
            var audit = (IServiceBehavior)((IProvider)new SecurityAuditBehaviorProvider()).Create(null);
            var hostBox = CreateHostBox(port, new ErrorHandlerBehavior(new ErrorHandler(typeof(ITestService), faultProvider)), audit);
            // Open must come before any Call; Close sits in finally so the port is released even
            // when an assertion fails.
            hostBox.Open();
            try
            {
                Assert.Equal("hello", Call(port, service => service.Echo("hello")));

                // Fail returns void, so the lambda returns 0 to fit Call<T>.
                var fault = Assert.Throws<FaultException<TestArgumentFault>>(() => Call(port, service => { service.Fail("bad name"); return 0; }));
                Assert.Equal("bad name", fault.Detail.Message);
                // While the host is open it holds the port, so the probe's bind must fail.
                Assert.False(Ports.IsFree(port));
            }
            finally
            {
                hostBox.Close();
            }

            // After Close the port must be bindable again, which shows HostBox releases its
            // listener.
            Assert.True(Ports.IsFree(port));
        }

        [Fact]
        public void UnknownErrorsAreNotMappedAndLeaveTheHostServing()
        {
            int port = TestPlaces.GetFreePort();
            var hostBox = CreateHostBox(port, new ErrorHandlerBehavior(new ErrorHandler(typeof(ITestService), new NoFaults())));
            hostBox.Open();
            try
            {
                // ThrowsAny accepts FaultException or any type derived from it; the next line then
                // requires that it is not the typed fault, since NoFaults maps nothing.
                var error = Assert.ThrowsAny<FaultException>(() => Call(port, service => { service.Fail("bad name"); return 0; }));
                Assert.IsNotType<FaultException<TestArgumentFault>>(error);
                // A later call still answering shows an unmapped error does not stop the host.
                Assert.Equal("again", Call(port, service => service.Echo("again")));
            }
            finally
            {
                hostBox.Close();
            }
        }

        /// <summary>
        /// Each row gives a binding type, its URI scheme and binding class; HttpWindowsAuthBinding
        /// and Https both give BasicHttpBinding and differ only in scheme.
        /// </summary>
        [Theory]
        [InlineData(BindingType.NetTcp, "net.tcp", typeof(NetTcpBinding))]
        [InlineData(BindingType.HttpWindowsAuthBinding, "http", typeof(BasicHttpBinding))]
        [InlineData(BindingType.Https, "https", typeof(BasicHttpBinding))]
        public void BindingFactoryGivesTheBindingOfEachTypeWithItsScheme(BindingType bindingType, string scheme, Type bindingClass)
        {
            var binding = new BindingFactory().GetBindingFromType(bindingType);

            Assert.IsType(bindingClass, binding);
            // The scheme from ToScheme and the binding's own Scheme must agree.
            Assert.Equal(scheme, bindingType.ToScheme());
            Assert.Equal(scheme, binding.Scheme);
        }

        /// <summary>
        /// Provides no faults and knows no errors, so every exception takes the default path.
        /// </summary>
        private sealed class NoFaults : IFaultProvider
        {
            public void ProvideFault(Exception error, MessageVersion version, ref Message message)
            {
            }

            public IEnumerable<Type> GetKnownErrors() => new Type[0];
        }
    }
}
