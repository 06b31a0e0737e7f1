using System;

using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Summary description for Browser.
	/// </summary>
	public class Browser : System.Windows.Forms.Form
	{
        #region Constants...
        /// <summary>
        /// Constant for the blank page address; ShowHtml and ShowHtmlFile do not read it.
        /// </summary>
        private const string m_EmptyPage = "about:blank";
        #endregion

        #region Fields...
        private System.Windows.Forms.WebBrowser webBrowser;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private string m_Url = string.Empty;
        #endregion

        #region Properties...
        /// <summary>
        /// get/set url
        /// </summary>
        public string Url
        {
            get
            {
                return m_Url;
            }
            set
            {
                m_Url = value;
            }
        }
        #endregion

        #region Construction and Destruction...
        public Browser()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Browser));
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			resources.ApplyResources(this.webBrowser, "webBrowser");
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			// 
			// Browser
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.webBrowser);
			this.Name = "Browser";
			this.ResumeLayout(false);


        }
        #endregion

        #region Public methods...
        /// <summary>
        /// shows HTML text in a separate (modal) browser window
        /// </summary>
        /// <param name="html">html text</param>
        /// <param name="parent">browser window opens on screen of this control</param>
        public static void ShowHtml(string html, Control parent)
        {
            ShowHtml(html, null, parent);
        }

        /// <summary>
        /// shows HTML text in a separate (modal) browser window
        /// </summary>
        /// <param name="html">html text</param>
        /// <param name="title">title</param>
        /// <param name="parent">browser window opens on screen of this control</param>
        public static void ShowHtml(string html, string title, Control parent)
        {
            // Null and empty input are rejected before any form is created.
            if (html == null)
            {
                throw new ArgumentNullException("html", "A null value for the html document is not allowed!");
            }

            if (html.Length == 0)
            {
                throw new ArgumentException("An empty html document is not supported!", "html");
            }

            Browser browser = new Browser();

            // A null title leaves the caption loaded from the form's resources.
            if (title != null)
            {
                browser.Text = title;
            }

            browser.webBrowser.DocumentText = html;

            //Always on top
            browser.TopMost = true;
            SetScreen(parent, browser);
            // Blocks until the user closes the window.
            browser.ShowDialog(parent); //modal
        }
        
        /// <summary>
        /// shows the file given as an url in a separate (modal) browser window
        /// </summary>
        /// <param name="url">url to file</param>
        /// <param name="parent">browser window opens on screen of this control</param>
        public static void ShowHtmlFile(string url, Control parent)
        {
            ShowHtmlFile(url, null, parent);
        }

        /// <summary>
        /// shows the file given as an url in a separate (modal) browser window
        /// </summary>
        /// <param name="url">url to file</param>
        /// <param name="parent">browser window opens on screen of this control</param>
        public static void ShowHtmlFile(string url, string title, Control parent)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url", "A null value for the url of the file to show is not allowed!");
            }

            if (url.Length == 0)
            {
                throw new ArgumentException("An empty string is not a valid value for the url parameter!", "url");
            }

            Browser browser = new Browser();
            // Keeps the caller's string as given; the control itself navigates to the Uri built
            // below.
            browser.Url = url; //get url

            if (title != null)
            {
                browser.Text = title;
            }

            // url must be absolute, such as a full file path or a scheme-qualified address; new
            // Uri throws UriFormatException for a relative one.
            browser.webBrowser.Url = new Uri(url);

             //Always on top
            browser.TopMost = true;
            SetScreen(parent, browser);
            browser.ShowDialog(parent); //modal
        }
        #endregion
        #region private methods
        /// <summary>
        /// Uses the first screen whose bounds contain the parent's top-left corner, and screen 0 if
        /// none does. A null parent keeps the form's default start position.
        /// </summary>
        private static void SetScreen(Control parent, Browser browser)
        {
            //find the screen corresponding to the passed parent
            if (parent != null)
            {
                int screenIndex = 0;

                for (int i = 0; i < Screen.AllScreens.Length; i++)
                {
                    // Bounds is in screen coordinates only for a top-level form; for a child
                    // control it is relative to its container.
                    if (Screen.AllScreens[i].Bounds.Contains(parent.Bounds.Location))
                    {
                        screenIndex = i;
                        break;
                    }
                }
                Screen currentScreen = Screen.AllScreens[screenIndex];
                browser.StartPosition = FormStartPosition.Manual;
                // Centres horizontally in the working area, 50 px below its top. Example: Left
                // 1920, Right 3840, width 600 gives x = 2880 - 300 = 2580.
                browser.Location = new Point((currentScreen.WorkingArea.Right + currentScreen.WorkingArea.Left) / 2 - browser.Width / 2,currentScreen.WorkingArea.Location.Y + 50);
            }
        }
        #endregion

    }
}
