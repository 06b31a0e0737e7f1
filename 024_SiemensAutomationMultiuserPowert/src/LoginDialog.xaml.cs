/*
 * Code-behind for a login window that copies the password box's secure password into whichever
 * LoginDialogViewModel is currently the window's data context.
 */
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.UI.Common.WPF.View;
using System.Windows;
using System.Windows.Controls;

namespace Siemens.Automation.Multiuser.Powertools.GUI.View
{
    /// <summary>
    /// A modal window for logging into a workspace
    /// </summary>
    public partial class LoginDialog : CloseableWindow
    {
        /// <summary>
        /// Refreshed on every data context change; null when the new context is not a
        /// LoginDialogViewModel.
        /// </summary>
        private LoginDialogViewModel m_ViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginDialog"/> class.
        /// </summary>
        public LoginDialog()
        {
            this.InitializeComponent();
            this.DataContextChanged += HandleDataContextChanged;
            this.passwordBox.PasswordChanged += HandlePasswordBoxPasswordChanged;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.m_ViewModel = (e.NewValue) as LoginDialogViewModel;
        }

        private void HandlePasswordBoxPasswordChanged(object sender, RoutedEventArgs e) 
        {
            if (null != this.m_ViewModel)
            {
                // Copied from the handler because the password box's content is not a bindable
                // property. Keystrokes made before a view model is set are not copied later.
                this.m_ViewModel.Password = this.passwordBox.SecurePassword;
            } 
        }
    }
}
