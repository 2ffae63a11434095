/*
 * Non-modal browser window for a web sign-in. DisplayUI opens the request URL and awaits the
 * window's closing. When the browser reaches a page whose authority and path match the callback
 * URI, the page title is parsed and the window closes itself. A title of the form "Success
 * name=value" becomes a one-entry dictionary with the URL-decoded value. Any other outcome,
 * including the user closing the window, throws GoogleStorageException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	using TalraRo.CloudXplorer.Common;
	using TalraRo.CloudXplorer.Common.Logging;
	using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
	using TalraRo.CloudXplorer.GoogleStorage.Properties;
	using System.Runtime.InteropServices;
	using System.Threading.Tasks;

	class AuthDialog : Form
	{
		#region Fields 

		private Uri m_requestUri;
		private Uri m_callbackUri;
		private WebBrowser m_webBrowser;
		private IDictionary<string, string> m_values = null;
		#endregion
		#region Constructors

		public AuthDialog()
		{
			InitializeComponent();
		}

		#endregion
		#region Public Members

		public async Task<IDictionary<string, string>> DisplayUI(HandleRef owner, string requestUri, string callbackUri)
		{
			if (m_webBrowser.IsDisposed) return null;
			m_requestUri = new Uri(requestUri);
			m_callbackUri = new Uri(callbackUri);
			m_webBrowser.Navigate(requestUri);
			// Completes when the form closes, either from OnNavigated or from the user.
			await ShowDialogAsync(owner);
			if (m_values == null)
				throw new GoogleStorageException(Error.AuthenticationFailed);
			return m_values;
		}

		public Task<DialogResult> ShowDialogAsync(HandleRef owner)
		{
			var tcs = new TaskCompletionSource<DialogResult>();
			// Show is non-modal, so the FormClosed event completes the task instead of a return
			// value.
			FormClosed += (s, e) => tcs.SetResult(DialogResult);
			Show(new Win32Window(owner));
			return tcs.Task;
		}
		#endregion
		#region Private Members

		private void InitializeComponent()
		{
			this.m_webBrowser = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// m_webBrowser
			// 
			this.m_webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_webBrowser.Location = new System.Drawing.Point(0, 0);
			this.m_webBrowser.Margin = new System.Windows.Forms.Padding(32, 15, 32, 15);
			this.m_webBrowser.MinimumSize = new System.Drawing.Size(208, 96);
			this.m_webBrowser.Name = "m_webBrowser";
			this.m_webBrowser.Size = new System.Drawing.Size(468, 473);
			this.m_webBrowser.TabIndex = 0;
			this.m_webBrowser.ScriptErrorsSuppressed = true;
			this.m_webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(OnNavigated);
			// 
			// AuthDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(468, 473);
			this.Controls.Add(this.m_webBrowser);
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
			if (m_webBrowser.IsDisposed) return;
			if (NavigatedToCallbackUri(e.Url))
			{
				// A title that does not start with "Success" leaves m_values null, and DisplayUI
				// then throws.
				m_values = ParseTitle(m_webBrowser.DocumentTitle);
				this.Close();
			}
		}

		private IDictionary<string, string> ParseTitle(string value)
		{
			// The prefix check ignores case. For example "Success key=a%20b" gives {"key": "a b"}.
			if (!string.IsNullOrEmpty(value) && value.StartsWith("Success", StringComparison.OrdinalIgnoreCase))
			{
				var success = value.Substring("Success".Length).Trim();
				if (!string.IsNullOrEmpty(success))
				{
					string[] pair = success.Split('=');
					return new Dictionary<string, string> { { pair[0], WebUtility.UrlDecode(pair[1]) } };
				}
			}
			return null;
		}

		private bool NavigatedToCallbackUri(Uri url)
		{
			// The authority is compared ignoring case and the path exactly. The query string is
			// not compared.
			return url.Authority.Equals(m_callbackUri.Authority, StringComparison.OrdinalIgnoreCase)
				&& url.AbsolutePath.Equals(m_callbackUri.AbsolutePath);
		}
		#endregion
	}
}
