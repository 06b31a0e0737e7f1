/*
 * Tells the Ninject kernel how to make each administration service and model object. The four
 * settings services each build their own SettingsFile inside a ToMethod delegate, so the file
 * names are set here and not in the store classes. The server provider, certificate manager,
 * confirmation manager, language settings and user factory are singletons. The other bindings make
 * a new object on every request, so each Get of IServer, ISession, IProjectHistory and the like
 * returns a fresh object whose run-time constructor arguments come from the caller.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using Ninject.Modules;

    using Siemens.Automation.Multiuser.Administration.Alerts;
    using Siemens.Automation.Multiuser.Administration.History;
    using Siemens.Automation.Multiuser.Administration.Sessions;
    using Siemens.Automation.Multiuser.Administration.UserManagement;
    using Siemens.Automation.Portal.Server.Administration;
    using Siemens.Automation.Portal.Server.Administration.History;
    using Siemens.Automation.Portal.Server.Administration.History.Export;
    using Siemens.Automation.Portal.Server.Administration.History.Export.Xml;

    /// <summary>
    /// The administration business layer: the server list, certificates, confirmations and the
    /// language are kept in JSON files under the user's application data (SettingsFile); the
    /// objects of the model are made through ResolutionRootExtensions. The host binds
    /// ICommunicationFacade (the view-model module does).
    /// </summary>
    public class MultiuserAdministrationModule : NinjectModule
    {
        public override void Load()
        {
            // The store binding is not a singleton, but the singleton ServerProvider gets its
            // store only once, in its constructor.
            Bind<IServerStore>().ToMethod(context => new JsonFileServerStore(new SettingsFile("Servers.json")));
            Bind<IServerProvider>().To<ServerProvider>().InSingletonScope();
            Bind<IServer>().To<Server>();

            Bind<ICertificateStore>().ToMethod(context => new JsonFileCertificateStore(new SettingsFile("Certificates.json")));
            Bind<ICertificateManager>().To<CertificateManager>().InSingletonScope();
            Bind<IConfirmationStore>().ToMethod(context => new JsonFileConfirmationStore(new SettingsFile("Confirmations.json")));
            Bind<IConfirmationManager>().To<ConfirmationManager>().InSingletonScope();
            // Here the ToMethod binding itself is the singleton, so everyone who asks shares one
            // cached language and one LanguageChanged event.
            Bind<ILanguageSettings>().ToMethod(context => new LanguageSettings(new SettingsFile("Language.json"))).InSingletonScope();

            Bind<IUserFactory>().To<CachingUserFactory>().InSingletonScope();
            Bind<IProjectHistory>().To<ProjectHistory>();
            Bind<IHistoryEntry>().To<HistoryEntry>();
            Bind<IChangeSet>().To<ChangeSet>();
            Bind<ISession>().To<Session>();
            // IAlertManager resolves only to the project variant; Server makes its
            // ServerAlertManager directly with new, not through this binding.
            Bind<IAlertManager>().To<ProjectAlertManager>();
            Bind<IProjectHistoryExporter>().To<ProjectHistoryExporter>();
            Bind<IProjectHistoryWriterFactory>().To<XmlProjectHistoryWriterFactory>();
        }
    }
}
