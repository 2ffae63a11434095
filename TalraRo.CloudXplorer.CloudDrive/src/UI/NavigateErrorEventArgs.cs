/*
 * Carries the details of a failed browser navigation: target URL, frame name, status code and the
 * browser's ActiveX object. All are fixed in the constructor and read-only afterwards. Inheriting
 * CancelEventArgs gives handlers a Cancel flag to set.
 */
using System.ComponentModel;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class NavigateErrorEventArgs : CancelEventArgs
    {
        private string m_targetFrameName;
        private string m_url;
        private int m_statusCode;
        private object m_activeXInstance;

        /// <summary>
        /// The url comes before targetFrameName here, and the browser's ActiveX instance is kept as
        /// a plain object.
        /// </summary>
        public NavigateErrorEventArgs(string url, string targetFrameName, int statusCode, object webBrowserActiveXInstance)
        {
            m_url = url;
            m_targetFrameName = targetFrameName;
            m_statusCode = statusCode;
            m_activeXInstance = webBrowserActiveXInstance;
        }

        public string TargetFrameName
        {
            get
            {
                return m_targetFrameName;
            }
        }

        public string Url
        {
            get
            {
                return m_url;
            }
        }

        public int StatusCode
        {
            get
            {
                return m_statusCode;
            }
        }

        public object ActiveXInstance
        {
            get
            {
                return m_activeXInstance;
            }
        }
    }
}
