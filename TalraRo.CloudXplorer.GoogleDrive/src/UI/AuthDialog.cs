/*
 * Runs a sign-in page in an embedded web browser and returns what the page reports once it reaches
 * a callback address. DisplayUI starts navigation, shows the form non-modally over the owner
 * window and awaits its closing through a TaskCompletionSource. Each completed navigation is
 * checked against the callback's authority and path. On a match, the page title is parsed into a
 * single key/value pair and the form closes. If the user closes the window first, or the title
 * does not parse, no values are stored and DisplayUI throws an authentication-failed error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Disposed by form owner")]
    internal class AuthDialog : Form
    {
        private Uri m_requestUri;
        private Uri m_callbackUri;
        private WebBrowser m_webBrowser;

        /// <summary>
        /// Set only by OnNavigated; stays null unless the callback page's title parses.
        /// </summary>
        private IDictionary<string, string> m_values;

        public AuthDialog()
        {
            InitializeComponent();
        }

        public async Task<IDictionary<string, string>> DisplayUI(HandleRef owner, string requestUri, string callbackUri)
        {
            // A disposed browser means the form is already gone, so this returns null instead of
            // throwing.
            if (m_webBrowser.IsDisposed) { return null; }

            m_requestUri = new Uri(requestUri);
            m_callbackUri = new Uri(callbackUri);

            // Navigation starts before the form is shown; the Navigated handler wired in
            // InitializeComponent watches for the callback.
            m_webBrowser.Navigate(requestUri);

            // Resumes only after the form closes, whether OnNavigated closed it or the user did.
            await ShowDialogAsync(owner);

            if (m_values == null)
            {
                throw new GoogleDriveStorageException(Error.AuthenticationFailed);
            }
            return m_values;
        }

        private void InitializeComponent()
        {
            m_webBrowser = new WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            m_webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            m_webBrowser.Location = new System.Drawing.Point(0, 0);
            m_webBrowser.Margin = new System.Windows.Forms.Padding(32, 15, 32, 15);
            m_webBrowser.MinimumSize = new System.Drawing.Size(208, 96);
            m_webBrowser.Name = "m_webBrowser";
            m_webBrowser.Size = new System.Drawing.Size(468, 473);
            m_webBrowser.TabIndex = 0;
            m_webBrowser.ScriptErrorsSuppressed = true;
            m_webBrowser.Navigated += OnNavigated;
            // 
            // dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(468, 473);
            this.Controls.Add(m_webBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(48, 22, 48, 22);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        public void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (m_webBrowser.IsDisposed) { return; }
            // Navigations to the request page or its redirects do nothing; only the callback
            // closes the form.
            if (NavigatedToCallbackUri(e.Url))
            {
                // The title is read after navigation completes, so it belongs to the callback
                // page.
                m_values = ParseTitle(m_webBrowser.DocumentTitle);
                Close();
            }
        }

        private IDictionary<string, string> ParseTitle(string value)
        {
            // The prefix match ignores case; the remainder is split on '=' and its value is
            // URL-decoded, e.g. "Success key=a%20b" gives {"key": "a b"}.
            if (!String.IsNullOrEmpty(value) && value.StartsWith("Success", StringComparison.OrdinalIgnoreCase))
            {
                var pair = value.Substring("Success".Length).Trim();
                if (!String.IsNullOrEmpty(pair))
                {
                    var keyValuePair = pair.Split('=');
                    return new Dictionary<string, string>
                    {
                        { keyValuePair[0], WebUtility.UrlDecode(keyValuePair[1]) }
                    };
                }
            }
            return null;
        }

        private bool NavigatedToCallbackUri(Uri url)
        {
            // Authority is matched ignoring case but the path case-sensitively; query and fragment
            // are ignored.
            return url.Authority.Equals(m_callbackUri.Authority, StringComparison.OrdinalIgnoreCase)
                   && url.AbsolutePath.Equals(m_callbackUri.AbsolutePath);
        }

        public Task<DialogResult> ShowDialogAsync(HandleRef owner)
        {
            var tcs = new TaskCompletionSource<DialogResult>();
            // The task completes with the form's DialogResult at close; Show keeps the window
            // non-modal, so the caller's message loop keeps running while awaiting.
            FormClosed += (s, e) => tcs.SetResult(DialogResult);
            Show(new Win32Window(owner));
            return tcs.Task;
        }
    }
}
