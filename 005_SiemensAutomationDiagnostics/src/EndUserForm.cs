using System;
using System.Windows.Forms;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Shown after a silent report: tells the user that the application had to close and offers
    /// to restart it. ShowDialog returns Yes for a restart and No otherwise.
    /// </summary>
    public class EndUserForm : System.Windows.Forms.Form
    {
        #region Fields...
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Button buttonRestart;
        private System.Windows.Forms.Button buttonClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Construction and Destruction...
        public EndUserForm()
        {
            InitializeComponent();

            this.Text = Properties.ReportResources.NT_HeadingADTitle;
            labelMessage.Text = Resources.UITexts.The_application_has_encountered_a_problem_and_needs_to_close_Would_you_like_to_restart_the_application;
            buttonRestart.Text = Resources.UITexts.Restart;
            buttonClose.Text = Resources.UITexts.Close;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EndUserForm));
            this.labelMessage = new System.Windows.Forms.Label();
            this.buttonRestart = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.Name = "labelMessage";
            // 
            // buttonRestart
            // 
            resources.ApplyResources(this.buttonRestart, "buttonRestart");
            this.buttonRestart.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonRestart.Name = "buttonRestart";
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonClose.Name = "buttonClose";
            // 
            // EndUserForm
            // 
            this.AcceptButton = this.buttonRestart;
            this.CancelButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.buttonRestart);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EndUserForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
