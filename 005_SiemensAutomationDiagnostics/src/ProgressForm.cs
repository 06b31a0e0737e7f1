/*
 * Non-modal progress dialog with an image that can be animated, a progress bar and a status label.
 * GeneralReportForm calls InitProgressBar at the start of each phase and UpdateProgressCallback
 * for each step through BeginInvoke, and it listens to ProgressCanceled to learn that cancel was
 * pressed. Painting starts the image animation once and advances its frames on every paint, and
 * each frame change invalidates the form, so repaints keep the animation going. ShowOnParentScreen
 * places the form near the top of the parent's screen and shows it.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Automation.Diagnostics.Properties;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Summary description for ProgressForm.
    /// </summary>
    public class ProgressForm : System.Windows.Forms.Form
    {
        #region Fields...
        /// <summary>
        /// Keeps the frame handler from being registered with ImageAnimator more than once; it is
        /// set on the first paint of an image that can be animated.
        /// </summary>
        private bool m_CurrentlyAnimating;

        private System.Windows.Forms.Label labelInfoText;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelProcess;
        private System.Windows.Forms.Button buttonCancel;
        #endregion

        #region Events...
        /// <summary>
        /// raised when the cancel button is pressed
        /// </summary>
        public event System.EventHandler<System.ComponentModel.CancelEventArgs> ProgressCanceled;
        #endregion

        #region Properties...
        public System.Windows.Forms.ProgressBar ProgressBar
        {
            get { return progressBar; }
        }
        #endregion

        #region Construction and Destruction...
        /// <summary>
        /// A null title or info text becomes an empty string; a null bitmap leaves the picture box
        /// empty, and OnPaint then does no animation.
        /// </summary>
        public ProgressForm(string title, string infoText, System.Drawing.Bitmap bitmap)
        {
            InitializeComponent();

            if (title != null)
            {
                Text = title;
            }
            else
            {
                Text = string.Empty;
            }

            if (infoText != null)
            {
                labelInfoText.Text = infoText;
            }
            else
            {
                labelInfoText.Text = string.Empty;
            }

            pictureBox1.Image = bitmap;
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.labelInfoText = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelProcess = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelInfoText
            // 
            resources.ApplyResources(this.labelInfoText, "labelInfoText");
            this.labelInfoText.Name = "labelInfoText";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 1;
            // 
            // labelProcess
            // 
            resources.ApplyResources(this.labelProcess, "labelProcess");
            this.labelProcess.Name = "labelProcess";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelProcess);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelInfoText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Private methods...
        /// <summary>
        /// The function cycles through the frames and refreshes the control with a new image.
        /// </summary>
        private void AnimateImage()
        {
            if (this.pictureBox1.Image != null
                && m_CurrentlyAnimating == false
                && ImageAnimator.CanAnimate(this.pictureBox1.Image))
            {
                //Begin the animation only once.
                ImageAnimator.Animate(pictureBox1.Image, new EventHandler(this.OnFrameChanged));
                m_CurrentlyAnimating = true;
            }
        }

        /// <summary>
		/// Event handler for the frame changed event. It invalidates the form
		/// so that the next frame is painted.
		/// </summary>
		private void OnFrameChanged(object o, EventArgs e)
		{
			this.Invalidate();
		}

        /// <summary>
        /// Event handler for the cancel button.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            if (ProgressCanceled != null)
            {
                // The CancelEventArgs is created with Cancel already true; the button is then
                // disabled so cancellation is requested only once.
                ProgressCanceled(this, new CancelEventArgs(true));
            }
            buttonCancel.Enabled = false;
        }
        #endregion

        #region Protected methods...
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (pictureBox1.Image != null)
            {
                // Each paint starts the animation if needed and moves the image to its current
                // frame; OnFrameChanged invalidates the form, which leads back here.
                AnimateImage();
                ImageAnimator.UpdateFrames();
                pictureBox1.Update();
            }
        }
        #endregion

        #region Public methodes...
        public void InitProgressBar(string text, int minimum, int maximum, int step, int value)
        {
            labelProcess.Text = text;
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
            progressBar.Step = step;
            progressBar.Value = value;
        }

        public void UpdateProgressCallback(string text, int progressBarValue)
        {
            // Values above Maximum are clamped to it; for example, 7 with a maximum of 6 shows 6.
            if (progressBarValue <= progressBar.Maximum)
            {
                progressBar.Value = progressBarValue;
            }
            else
            {
                progressBar.Value = progressBar.Maximum;
            }

            // A null text clears the status label.
            if (text != null)
            {
                labelProcess.Text = text;
            }
            else
            {
                labelProcess.Text = string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Picks the first screen whose bounds contain the parent's top-left corner, or screen 0 if
        /// none does, and centers the form horizontally 50 pixels below the top of that working
        /// area. With no parent, the default position is kept.
        /// </summary>
        public void ShowOnParentScreen(System.Windows.Forms.Control parent)
        {
            if (parent != null)
            {
                int screenIndex = 0;

                for (int i = 0; i < Screen.AllScreens.Length; i++)
                {
                    if (Screen.AllScreens[i].Bounds.Contains(parent.Bounds.Location))
                    {
                        screenIndex = i;
                        break;
                    }
                }
                Screen currentScreen = Screen.AllScreens[screenIndex];
                StartPosition = FormStartPosition.Manual;
                Location = new Point((currentScreen.WorkingArea.Right + currentScreen.WorkingArea.Left) / 2 - Width / 2, currentScreen.WorkingArea.Location.Y + 50);
            }
            // Shows the form non-modally with the parent as its owner, so the caller's thread
            // keeps running.
            Show(parent);
        }
    }
}
