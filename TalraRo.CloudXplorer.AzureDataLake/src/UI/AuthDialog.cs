/*
 * Shows a browser dialog for an interactive sign-in or sign-out and waits until the browser
 * reaches a callback address or a time limit passes. DisplayUI stores the URIs, creates a
 * completion source, navigates and shows the form. OnNavigating and OnNavigated check each
 * address; the first match captures its query values, completes the source and closes the form.
 * Closing the form also completes the source with Cancel, so the wait ends early when the user
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    /// <summary>
    /// Required because the form is assigned as the browser's ObjectForScripting, which needs a
    /// COM-visible object.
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
            bool isSignout)
        {            
            if (m_webBrowser.IsDisposed)
            {
                return null;
            }

            // Turning on Silent keeps the browser from showing its own dialog boxes during the
            // flow.
            if (m_webBrowser.ActiveXInstance != null)
            {
                ((NativeMethods.IWebBrowser2)m_webBrowser.ActiveXInstance).Silent = true;                
            }
            
            this.m_requestUri = new Uri(requestUri);
            this.m_callbackUri = new Uri(callbackUri);
            m_tsc = new TaskCompletionSource<DialogResult>();

            this.m_webBrowser.Navigate(requestUri);
            this.FormClosed += (_, __) => m_tsc.TrySetResult(DialogResult.Cancel);
            Show(new Win32Window(owner));

            // Waits 10 seconds for sign-out and 60 seconds otherwise; neither a timeout nor a
            // cancel throws at this point.
            await Task.WhenAny(m_tsc.Task, Task.Delay(TimeSpan.FromSeconds(isSignout ? 10 : 60)));

            if (!isSignout)
            {
                // For sign-in, having no captured values after the wait, whether from a timeout or
                // a closed form, means authentication failed.
                if (this.m_values == null)
                {
                    throw new DataLakeStorageException(Error.AuthenticationFailed);
                }

                return this.m_values;
            }

            return null;
        }

        private void InitializeComponent()
        {
            this.m_webBrowser = new AuthWebBrowser();
            this.SuspendLayout();

            this.m_webBrowser.Dock = DockStyle.Fill;
            this.m_webBrowser.Location = new Point(0, 0);
            this.m_webBrowser.Margin = new Padding(32, 15, 32, 15);
            this.m_webBrowser.MinimumSize = new Size(208, 96);
            this.m_webBrowser.Name = "m_webBrowser";
            this.m_webBrowser.TabIndex = 0;
            this.m_webBrowser.ScriptErrorsSuppressed = true;
            this.m_webBrowser.ObjectForScripting = this;
            this.m_webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.m_webBrowser.Navigated += this.OnNavigated;
            this.m_webBrowser.Navigating += this.OnNavigating;

            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(550, 550);
            this.Controls.Add(this.m_webBrowser);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(48, 22, 48, 22);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthDialog";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        public void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (m_webBrowser.IsDisposed)
            {
                return;
            }

            if (this.NavigatedToCallbackUri(e.Url))
            {
                this.m_values = UrlHelper.GetQueryOptions(e.Url);
                m_tsc.TrySetResult(DialogResult.OK);
                this.Close();
            }
        }

        public void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (m_webBrowser.IsDisposed)
            {
                return;
            }

            // Cancelling stops the browser from loading the callback page; TrySetResult ignores a
            // second completion if OnNavigated also matches.
            if (this.NavigatedToCallbackUri(e.Url))
            {
                e.Cancel = true;
                this.m_values = UrlHelper.GetQueryOptions(e.Url);
                m_tsc.TrySetResult(DialogResult.OK);
                this.Close();
            }
        }

        private bool NavigatedToCallbackUri(Uri url)
        {
            if (url.Authority.Equals(this.m_callbackUri.Authority, StringComparison.OrdinalIgnoreCase)
                && url.AbsolutePath.Equals(this.m_callbackUri.AbsolutePath))
            {
                return true;
            }

            return false;
        }
    }
}
