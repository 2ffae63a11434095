using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.OneDrive.Helpers;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    /// <summary>
    /// Shows the sign-in page in a web browser and returns the values of the redirect to the
    /// callback address (code, or error and error_description).
    /// </summary>
    [ComVisible(true)]
    public class AuthDialog : Form
    {
        private Uri m_callbackUri;

        private WebBrowser m_webBrowser;

        private IDictionary<string, string> m_values;

        private TaskCompletionSource<DialogResult> m_tsc;

        public AuthDialog()
        {
            InitializeComponent();
        }

        public async Task<IDictionary<string, string>> DisplayUI(HandleRef owner, string requestUri, string callbackUri)
        {
            if (m_webBrowser.IsDisposed) return null;

            if (m_webBrowser.ActiveXInstance != null)
            {
                ((NativeMethods.IWebBrowser2)m_webBrowser.ActiveXInstance).Silent = true;
            }

            m_callbackUri = new Uri(callbackUri);
            m_tsc = new TaskCompletionSource<DialogResult>();

            FormClosed += (sender, _) => m_tsc.TrySetResult(DialogResult.Cancel);

            m_webBrowser.Navigate(requestUri);
            Show(new Win32Window(owner));

            await m_tsc.Task;

            return m_values;
        }

        private void InitializeComponent()
        {
            m_webBrowser = new AuthWebBrowser();
            SuspendLayout();
            m_webBrowser.Dock = DockStyle.Fill;
            m_webBrowser.MinimumSize = new System.Drawing.Size(208, 96);
            m_webBrowser.Name = "m_webBrowser";
            m_webBrowser.ScriptErrorsSuppressed = true;
            m_webBrowser.IsWebBrowserContextMenuEnabled = false;
            m_webBrowser.Navigated += OnNavigated;
            m_webBrowser.Navigating += OnNavigating;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(500, 600);
            Controls.Add(m_webBrowser);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AuthDialog";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }

        private void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            Capture(e.Url);
        }

        private void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            e.Cancel = Capture(e.Url);
        }

        /// <summary>
        /// A redirect to the callback that the browser could not load still carries the values.
        /// </summary>
        internal void OnNavigateError(object sender, NavigateErrorEventArgs e)
        {
            e.Cancel = Capture(new Uri(e.Url));
        }

        private bool Capture(Uri url)
        {
            if (m_webBrowser.IsDisposed || m_callbackUri == null || url == null) return false;

            if (!url.Authority.Equals(m_callbackUri.Authority, StringComparison.OrdinalIgnoreCase) || !url.AbsolutePath.Equals(m_callbackUri.AbsolutePath))
                return false;

            m_values = UrlHelper.GetQueryOptions(url);
            m_tsc.TrySetResult(DialogResult.OK);
            BeginInvoke(new Action(Close));
            return true;
        }
    }
}
