/*
 * Covers four features of the administration app that reach the user through the view manager.
 * These are trusting an unknown server certificate, the "do not ask again" choice of
 * confirmations, the login dialog that supplies server credentials, and the error state of an
 * unreachable server. Each test builds an AdministrationApp and answers its dialogs through its
 * ViewManager. Where something is persisted, the test disposes the app, checks the JSON file in
 * the settings folder, and starts a second app to see the value read back. The certificate
 * validator is reached by reflection and wrapped in a delegate.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Ninject;
using Ninject.Parameters;
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.UI.Common.ViewModel;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    [Collection(AdministrationCollection.Name)]
    public class SettingsAndConnectionTests
    {
        // Two self-signed certificates for CN=127.0.0.1 (public parts only).
        private static readonly X509Certificate2 s_Certificate = new X509Certificate2(Convert.FromBase64String(
            "MIIDCTCCAfGgAwIBAgIUVNq4D7UJUh2RcUyVeOiu4J2BW9kwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJMTI3LjAuMC4x" +
            "MB4XDTI2MTIxMzE0Mjk1OFoXDTM2MTIxMDE0Mjk1OFowFDESMBAGA1UEAwwJMTI3LjAuMC4xMIIBIjANBgkqhkiG9w0BAQEF" +
            "AAOCAQ8AMIIBCgKCAQEA1yuerNV4Ye8Dc0NBJXkr4I3BB0UrEXEjZ7lB880SCRbwc/mntiEs5cIr9qkW3ep5Yc10YGnDvjd9" +
            "m8ly53J3vbAB8/LuYyvbmbmZ9iikg3k+oKDbZDhawSpdXyIbuv1OJBTT82k6VOPWUncyzanVPxMHEpEGCKiwPWPCYdzk2rm/" +
            "krVWjK8XDPzcDCmIn9WfDbHR8KNDZ2MYr9/vA4klIF1IKa7Nrxp6/W8+/TQb7Siagmi3igy6cPikYNXeXnOp6NNx3qmkLK3F" +
            "ozB2BkmrCt/ivHPwgSfVKVuq++rzMyjGWQ+yxscpTG6BXQFWtsotJkdolOo4mZp+il4KWl0BPQIDAQABo1MwUTAdBgNVHQ4E" +
            "FgQU2q5QpX2XrDm8P+lWJ1qBzh6BGkowHwYDVR0jBBgwFoAU2q5QpX2XrDm8P+lWJ1qBzh6BGkowDwYDVR0TAQH/BAUwAwEB" +
            "/zANBgkqhkiG9w0BAQsFAAOCAQEAxx3RcjX4kxgUXKGBrlRr1mGGBLo9A/WGw3uAt/rojqLc9iXLSJmB3eu/beCLofRQw4O+" +
            "N58COR8FIeyl/uMSl2QHur2KTuAsKtQx40ARcWoF2+/rYeOk205LXx+HlKjrlb+14k8j1aqI71GzBadH7vvuKgh/oEeMF9/O" +
            "V/C368Gf5Q7kbY17/AzB+vY5yeMfj6+j9V7uz+WFGuZwNrU0ZlOqiNdbWcMCtF46s2BkTvS45JFyg4maBcu45q8hrWm9MBWg" +
            "muag0qc7g4KX1KTaBXPLmXaydgttnDgHtH8z4yuD5uQQCTtaerQ+vIaEwpNyA9SsgJvbsOFqn1nDCRZaRg=="));

        /// <summary>
        /// After s_Certificate is trusted for the URI, this one must still cause a prompt, which
        /// shows that trust belongs to one certificate and not to the server.
        /// </summary>
        private static readonly X509Certificate2 s_OtherCertificate = new X509Certificate2(Convert.FromBase64String(
            "MIIDCTCCAfGgAwIBAgIUPAJqB1G//GwW8SwDZNUVVTPThPEwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJMTI3LjAuMC4x" +
            "MB4XDTI2MTIxMzE0MzU1MloXDTM2MTIxMDE0MzU1MlowFDESMBAGA1UEAwwJMTI3LjAuMC4xMIIBIjANBgkqhkiG9w0BAQEF" +
            "AAOCAQ8AMIIBCgKCAQEAp9Me4eOJvX8jzFDbyu6TVa7hRKiFcxBWfeAdsS1UqqmuZJxN24g4G3OCm4/c5AbHlHvQonNMphV5" +
            "2DHj8QfjO6GTf69W7Vz7yXDx26Um4xoOSorcCKYeFjzv2n/sj/Hghh4RzO82oTRYqUbVKLy8Bhx+CoYVmqpFq4f616Z0G0cG" +
            "DGI4cgYWh9FpumSZI/YMCeSCR5VWxelk4yqAGjQxJXf9iVio+bU+/m5/gxW6Aw0fxUMFxJgUAQ9ejI7iATDwL2+CYnM3rTRM" +
            "Sha0AKGJC9ebCPVGF8cb9lUqXRdlJn1tKV2whFbM71OffIJWOWL316/lMWZcZS/ouKE0ZqPG5QIDAQABo1MwUTAdBgNVHQ4E" +
            "FgQUO2YTmz0RbCl2RWbJWtffk7DNmmQwHwYDVR0jBBgwFoAUO2YTmz0RbCl2RWbJWtffk7DNmmQwDwYDVR0TAQH/BAUwAwEB" +
            "/zANBgkqhkiG9w0BAQsFAAOCAQEAJ1XtwkstWnZD7d2DsVtY+4IJtZZxpOAxYgCjVdkuLlrFTQ99lQQ8vxyDRsDfmp505jt0" +
            "Zs6E/b4NQTqQfFrVC7cEkfRo9avJcm8I/JMk6yRd/bzKvS9I3FMQI6Y+wzPOGiZ+ub3WZepgLJqWz/Zsmh6agZPWyCiUXYXU" +
            "C7Ana6250RQrAsA1NwdGrdXzD62vkrRZLHg8h1D9Pq0pWf9UsvBu4A408HEny+Ee5KrJdImF4NbE04JKhuYt3Nwb/tOGqPG4" +
            "J1gLmKSv5BriVG3xqRIaCC8QQ/n37T/WC2eB8PxBwBWeg9+GiQDiJMFdpWNBgICwuxYUokXlMhute3QQUA=="));

        private readonly AdministrationServer m_Server;

        public SettingsAndConnectionTests(AdministrationServer server)
        {
            m_Server = server;
            // Clears saved settings so no certificate, confirmation or server from an earlier test
            // is already stored.
            AdministrationServer.ClearSettings();
        }

        /// <summary>
        /// The check the module hands the communication facade for a server certificate the
        /// machine does not trust (CertificateValidator.CheckCertificate, from the kernel).
        /// </summary>
        private static Func<Uri, X509Certificate, X509Chain, bool> CertificateCheck(AdministrationApp app)
        {
            // The type is looked up by full name with throwOnError true, so a rename fails here
            // instead of yielding null.
            var type = typeof(MultiuserAdministrationViewModelModule).Assembly.GetType("Siemens.Automation.Multiuser.Administration.UI.ViewModel.CertificateValidator", true);
            // Resolving through the kernel gives the validator the app's own services, so its
            // prompts reach this app's TestViewManager, as the ShownOf counts below confirm.
            var validator = app.Kernel.Resolve(type, null, new IParameter[0], false);
            // Binds the instance method CheckCertificate; CreateDelegate throws unless its
            // signature matches the Func exactly.
            return (Func<Uri, X509Certificate, X509Chain, bool>)Delegate.CreateDelegate(typeof(Func<Uri, X509Certificate, X509Chain, bool>), validator, "CheckCertificate");
        }

        [Fact]
        public void ANewServerCertificateIsTrustedOnlyAfterConfirmationAndStaysTrusted()
        {
            // Nothing needs to listen on this URI, because the check is called directly.
            var uri = new Uri("https://127.0.0.1:8736/");
            using (var app = new AdministrationApp())
            {
                var check = CertificateCheck(app);
                var settings = app.Factory.CreateMainViewModel().SettingsListViewModel.CertificateSettingsViewModel;
                Assert.Empty(settings.Certificates);

                // Refused: not trusted, asked again next time.
                Assert.False(check(uri, s_Certificate, null));
                app.ViewManager.ConfirmCertificate = certificate => certificate.Thumbprint == s_Certificate.Thumbprint;
                Assert.True(check(uri, s_Certificate, null));
                // Two prompts so far: one refused, one accepted.
                Assert.Equal(2, app.ViewManager.ShownOf<X509Certificate2>().Count);

                // Trusted now: no more questions for it.
                Assert.True(check(uri, s_Certificate, null));
                // The third check is answered from the trusted list without a prompt, so the count
                // stays at two.
                Assert.Equal(2, app.ViewManager.ShownOf<X509Certificate2>().Count);
                // The settings view model picks the newly trusted certificate up asynchronously.
                AdministrationApp.WaitUntil(() => settings.Certificates.Count == 1, "the certificate is listed");
                Assert.Equal(s_Certificate.Thumbprint, settings.Certificates.Single().Hash);

                // Another certificate for the same server is asked about again.
                Assert.False(check(uri, s_OtherCertificate, null));
                Assert.Equal(3, app.ViewManager.ShownOf<X509Certificate2>().Count);
            }

            // After the first app is disposed, the trusted thumbprint is in Certificates.json.
            Assert.Contains(s_Certificate.Thumbprint, File.ReadAllText(Path.Combine(AdministrationServer.SettingsFolder, "Certificates.json")));
            using (var app = new AdministrationApp())
            {
                Assert.True(CertificateCheck(app)(uri, s_Certificate, null));
                // The fresh app loaded it, so there is no prompt at all.
                Assert.Empty(app.ViewManager.ShownOf<X509Certificate2>());

                // Marked for deletion in the settings: asked about again.
                var certificate = Assert.Single(app.Factory.CreateMainViewModel().SettingsListViewModel.CertificateSettingsViewModel.Certificates);
                // The mark takes effect for the check at once, without saving the settings; the
                // new app's default ConfirmCertificate then refuses the prompt.
                certificate.IsMarkedForDeletion = true;
                Assert.False(CertificateCheck(app)(uri, s_Certificate, null));
                Assert.Single(app.ViewManager.ShownOf<X509Certificate2>());
            }
        }

        [Fact]
        public void DoNotAskAgainIsSavedAndCanBeTakenBackInTheSettings()
        {
            using (var app = new AdministrationApp())
            {
                // Each question not yet suppressed is shown as a MessageBoxViewModel through the
                // view manager.
                var provider = app.Kernel.Get<IConfirmationProvider>();

                // Cancelled with the box ticked: asked again.
                app.ViewManager.ConfirmMessageBoxes = false;
                app.ViewManager.TickCheckBox = true;
                // Cancelling with the box ticked stores nothing, so the second call asks again.
                Assert.False(provider.ConfirmAction(ConfirmationName.DeleteProject, "Delete project", "Sure?"));
                Assert.False(provider.ConfirmAction(ConfirmationName.DeleteProject, "Delete project", "Sure?"));

                // Confirmed with the box ticked: not asked again.
                app.ViewManager.ConfirmMessageBoxes = true;
                Assert.True(provider.ConfirmAction(ConfirmationName.DeleteProject, "Delete project", "Sure?"));
                // The third box, the one answered with OK, offered the checkbox and OK and Cancel
                // buttons.
                var box = app.ViewManager.ShownOf<MessageBoxViewModel>().Last();
                Assert.True(box.IsCheckBoxVisible);
                Assert.Equal(MessageBoxButtons.OKCancel, box.Buttons);
                app.ViewManager.ConfirmMessageBoxes = false;
                // Boxes would now be cancelled, yet the call returns true without a box; the count
                // stays at three (two cancelled, one confirmed).
                Assert.True(provider.ConfirmAction(ConfirmationName.DeleteProject, "Delete project", "Sure?"));
                Assert.Equal(3, app.ViewManager.ShownOf<MessageBoxViewModel>().Count);
            }

            // The suppressed confirmation's name is saved in Confirmations.json.
            Assert.Contains("DeleteProject", File.ReadAllText(Path.Combine(AdministrationServer.SettingsFolder, "Confirmations.json")));
            using (var app = new AdministrationApp())
            {
                var provider = app.Kernel.Get<IConfirmationProvider>();
                Assert.True(provider.ConfirmAction(ConfirmationName.DeleteProject, "Delete project", "Sure?"));
                // The second app read it back: the answer is true and no box is shown.
                Assert.Empty(app.ViewManager.ShownOf<MessageBoxViewModel>());

                var settings = app.Factory.CreateMainViewModel().SettingsListViewModel.GeneralSettingsViewModel.ConfirmationSettingsViewModel;
                var deleteProject = Assert.Single(settings.Confirmations, c => c.ConfirmationName == ConfirmationName.DeleteProject);
                Assert.False(deleteProject.IsConfirmationShown);
                // Only DeleteProject is suppressed; every other confirmation still shows.
                Assert.All(settings.Confirmations.Where(c => c != deleteProject), c => Assert.True(c.IsConfirmationShown));
                // Setting IsConfirmationShown back to true re-enables the question at once, so the
                // cancelled box now makes the call return false.
                deleteProject.IsConfirmationShown = true;
                app.ViewManager.ConfirmMessageBoxes = false;
                Assert.False(provider.ConfirmAction(ConfirmationName.DeleteProject, "Delete project", "Sure?"));
                Assert.Single(app.ViewManager.ShownOf<MessageBoxViewModel>());
            }
        }

        [Fact]
        public void TheLoginDialogsCredentialsGoToTheConnectionAndACancelledLoginIsNotAskedAgainDuringTheCalls()
        {
            using (var app = new AdministrationApp())
            {
                // The callback the facade asks when a server refuses the current identity.
                var credentials = app.Kernel.Get<ICredentialProvider>();
                // One object serves both interfaces: the facade asks it for credentials and calls
                // it to allow asking again.
                Assert.Same(credentials, app.Kernel.Get<IEnableCredentialCheck>());
                var userInfo = app.Kernel.Get<IUserInfo>();

                app.ViewManager.Login = dialog =>
                {
                    // The dialog starts on the current Windows login; that must be turned off
                    // before a user name and password count.
                    Assert.True(dialog.UseCurrentWindowsLogin);
                    dialog.UseCurrentWindowsLogin = false;
                    dialog.UserName = "alice";
                    // A user name alone does not enable login until a password is set.
                    Assert.False(dialog.LoginCommand.CanExecute(null));
                    var password = new SecureString();
                    foreach (var c in "secret")
                    {
                        password.AppendChar(c);
                    }
                    dialog.Password = password;
                    Assert.True(dialog.LoginCommand.CanExecute(null));
                    dialog.LoginCommand.Execute(null);
                };
                // GetServerCredential shows the login dialog inside the call and returns what was
                // entered.
                var credential = credentials.GetServerCredential(m_Server.Uri);
                Assert.Equal("alice", credential.UserName);
                Assert.Equal("secret", credential.Password);
                // The entered user name also becomes the current user reported by IUserInfo.
                Assert.True(userInfo.IsCurrentUser("alice"));

                // Closed without logging in: no credentials, and no more dialogs for that server
                // until its calls have ended.
                app.ViewManager.Login = dialog => dialog.OnViewClosed();
                Assert.Null(credentials.GetServerCredential(m_Server.Uri));
                // The second call returns null without a dialog, because the cancellation blocks
                // asking for this URI.
                Assert.Null(credentials.GetServerCredential(m_Server.Uri));
                // Two dialogs in all: the successful login and the cancelled one.
                Assert.Equal(2, app.ViewManager.ShownOf<LoginDialogViewModel>().Count);
                // EnableCredentialCheck lifts the block for this URI, so the next call shows a
                // third dialog.
                app.Kernel.Get<IEnableCredentialCheck>().EnableCredentialCheck(m_Server.Uri);
                Assert.Null(credentials.GetServerCredential(m_Server.Uri));
                Assert.Equal(3, app.ViewManager.ShownOf<LoginDialogViewModel>().Count);
            }
        }

        [Fact]
        public void AServerThatIsNotThereShowsAsUnreachable()
        {
            // A free loopback port with nothing listening, so every connection attempt fails.
            var nowhere = new ServerAddress(new Uri("net.tcp://127.0.0.1:" + TestPlaces.GetFreePort() + "/"));
            using (var app = new AdministrationApp())
            {
                var server = app.Factory.CreateServerViewModel(nowhere);
                // Expanding the node starts loading its projects.
                server.IsExpanded = true;
                Assert.Equal(0, server.ProjectCount);
                var projects = server.ProjectListViewModel;
                Assert.NotNull(projects.Projects);
                // Both the server node and its project list must be idle before their errors are
                // final.
                AdministrationApp.WaitUntil(() => !server.IsBusy && !projects.IsBusy, "the server node is idle");

                Assert.Empty(projects.Projects);
                // The unreachable error is reported on the project list and on the server node
                // itself, and HasChildNodeErrors reflects the child list's error.
                Assert.Equal(ErrorType.ServerUnreachable, Assert.Single(projects.Errors).Type);
                Assert.Equal(ErrorType.ServerUnreachable, Assert.Single(server.Errors).Type);
                Assert.True(server.HasErrors);
                Assert.True(server.HasChildNodeErrors);
            }
        }
    }
}
