/*
 * Ninject module that binds the services of the administration UI. These include the view model
 * factory, the view manager handed to the constructor, the confirmation and information providers,
 * user info and one system time watcher. The communication facade is built once by
 * CreateCommunicationFacade, which takes the certificate validator and credential provider from
 * the kernel. It wraps a CommunicationFacade, fed with their callbacks, in a
 * SynchronizedCommunicationFacade that also holds a ServerCallTracker.
 */
using System;
using Ninject;
using Ninject.Modules;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Facade;
using Siemens.Automation.Portal.Server.Administration.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class MultiuserAdministrationViewModelModule : NinjectModule
	{
		private readonly IViewManager m_ViewManager;

		public MultiuserAdministrationViewModelModule( IViewManager viewManager )
		{
			if ( viewManager == null )
			{
				throw new ArgumentNullException( "viewManager" );
			}
			m_ViewManager = viewManager;
		}

		public override void Load()
		{
			Bind<CertificateValidator>().ToSelf();

			Bind<ICommunicationFacade>().ToMethod( CreateCommunicationFacade ).InSingletonScope();
			Bind<IViewModelFactory>().To<ViewModelFactory>();
			Bind<IViewManager>().ToConstant( m_ViewManager );

			Bind<IConfirmationProvider>().To<ConfirmationProvider>().InSingletonScope();
			Bind<IInformationProvider>().To<InformationProvider>().InSingletonScope();

			Bind<MutableUserInfo>().ToSelf().InSingletonScope();
			// Resolves to the singleton MutableUserInfo, so changes made through it are seen by
			// every IUserInfo consumer.
			Bind<IUserInfo>().ToMethod( context => context.Kernel.Get<MutableUserInfo>() );

			// The login dialog answers the facade's credential requests (see CreateCommunicationFacade).
			Bind<ICredentialProvider, IEnableCredentialCheck>().To<LoginCredentialProvider>().InSingletonScope();

			// Created when Load runs, and every request for ISystemTimeWatcher gets this same
			// instance.
			var systemTimeWatcher = new SystemTimeWatcher();
			Bind<ISystemTimeWatcher>().ToConstant( systemTimeWatcher );
		}

		private static ICommunicationFacade CreateCommunicationFacade( Ninject.Activation.IContext context )
		{
			var certificateValidator = context.Kernel.Get<CertificateValidator>();
			// ICredentialProvider and IEnableCredentialCheck are one LoginCredentialProvider.
			var credentialProvider = context.Kernel.Get<ICredentialProvider>();
			var cancelAwareCredentialProvider = context.Kernel.Get<IEnableCredentialCheck>();

			// For each address the tracker is given, it turns the credential check on for that
			// address's Uri.
			return new SynchronizedCommunicationFacade( new CommunicationFacade( certificateValidator.CheckCertificate,
			                                                                     credentialProvider.GetServerCredential ),
			                                            new ServerCallTracker( address => cancelAwareCredentialProvider.EnableCredentialCheck( address.Uri ) ) );
		}
	}
}
