/*
 * Shows a sign-in web page and waits until the browser reaches a callback address, then hands back
 * that address's query values. DisplayUI creates a fresh TaskCompletionSource, starts navigation
 * and awaits it. OnNavigating and OnNavigated store the parsed query in m_values and complete the
 * task with OK when NavigatedToCallbackUri matches, while closing the form completes it with
 * Cancel. Every completion uses TrySetResult, so only the first one counts. The class is
 * COM-visible because it is handed to the browser as ObjectForScripting.
 */
using TalraRo.CloudXplorer.CloudDrive.Helpers;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.CloudDrive.Properties;
using TalraRo.CloudXplorer.Common;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    /// <summary>
    /// Form for allowing sign in in AuthWebBrowser.
    /// </summary>
    [ComVisible(true)]
    public class AuthDialog : Form
    {
        private Uri m_requestUri;
        private Uri m_callbackUri;

        private WebBrowser m_webBrowser;

        private IDictionary<string, string> m_values;

        private TaskCompletionSource<DialogResult> m_tsc;

        public AuthDialog()
        {
            this.InitializeComponent();
        }

        public async Task<IDictionary<string, string>> DisplayUI(
            HandleRef owner,
            string requestUri,
            string callbackUri,
            bool silent)
        {
            // With a disposed browser nothing is shown, and the method returns null at once.
            if (!this.m_webBrowser.IsDisposed)
            {
                if (this.m_webBrowser.ActiveXInstance != null)
                {
                    ((NativeMethods.IWebBrowser2)this.m_webBrowser.ActiveXInstance).Silent = true;
                }

                this.m_requestUri = new Uri(requestUri);
                this.m_callbackUri = new Uri(callbackUri);

                this.m_tsc = new TaskCompletionSource<DialogResult>();

                this.m_webBrowser.Navigate(requestUri);

                if (!silent)
                {
                    // Closing the window, by the user or by a callback handler, completes the task
                    // with Cancel. After a callback OK is already set, so this has no effect.
                    this.FormClosed += (sender, _) => this.m_tsc.TrySetResult(DialogResult.Cancel);

                    this.Show(new Win32Window(owner));                    
                }

                await m_tsc.Task;

                if (!silent)
                {
                    // Still null here means the window closed before any callback was seen.
                    if (this.m_values == null)
                    {
                        throw new CloudDriveStorageException(Error.AuthenticationFailed);
                    }

                    return this.m_values;
                }
            }

            return null;
        }

        // Avoid non-scaling of WebBrowser when in high DPI.
        private void InitializeComponent()
        {
            this.m_webBrowser = new AuthWebBrowser();
            this.SuspendLayout();
            this.m_webBrowser.Dock = DockStyle.Fill;
            this.m_webBrowser.Location = new System.Drawing.Point(0, 0);
            this.m_webBrowser.Margin = new Padding(32, 15, 32, 15);
            this.m_webBrowser.MinimumSize = new System.Drawing.Size(208, 96);
            this.m_webBrowser.Name = "m_webBrowser";
            this.m_webBrowser.TabIndex = 0;
            this.m_webBrowser.ScriptErrorsSuppressed = true;
            this.m_webBrowser.ObjectForScripting = this;
            this.m_webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.m_webBrowser.Navigated += new WebBrowserNavigatedEventHandler(this.OnNavigated);
            this.m_webBrowser.Navigating += new WebBrowserNavigatingEventHandler(this.OnNavigating);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(750, 550);
            this.Controls.Add(this.m_webBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(48, 22, 48, 22);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthDialog";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Get the result out of the OnNavigated parameter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (!this.m_webBrowser.IsDisposed && this.NavigatedToCallbackUri(e.Url))
            {
                this.m_values = UrlHelper.GetQueryOptions(e.Url);
                this.m_tsc.TrySetResult(DialogResult.OK);
                this.Close();
            }
        }

        /// <summary>
        /// Get the result out of the OnNavigating parameter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!m_webBrowser.IsDisposed && this.NavigatedToCallbackUri(e.Url))
            {
                // Stops the callback page itself from loading, since only its query values are
                // needed.
                e.Cancel = true;
                this.m_values = UrlHelper.GetQueryOptions(e.Url);
                this.m_tsc.TrySetResult(DialogResult.OK);
                this.Close();
            }
        }

        private bool NavigatedToCallbackUri(Uri url)
        {
            return url.Authority.Equals(m_callbackUri.Authority, StringComparison.OrdinalIgnoreCase) && url.AbsolutePath.Equals(m_callbackUri.AbsolutePath);
        }
    }
}
