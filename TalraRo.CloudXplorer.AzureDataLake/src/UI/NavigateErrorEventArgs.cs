/*
 * Carries the details of a failed browser navigation: the address, the target frame name, the
 * status code and the browser's ActiveX instance. Deriving from CancelEventArgs gives receivers a
 * Cancel flag to set. All values are fixed by the constructor and exposed only through read-only
 * properties.
 */
using System.ComponentModel;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class NavigateErrorEventArgs : CancelEventArgs
    {
        private string m_targetFrameName;
        private string m_url;
        private int m_statusCode;
        private object m_activeXInstance;

        public NavigateErrorEventArgs(
            string url,
            string targetFrameName,
            int statusCode,
            object webBrowserActiveXInstance)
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
                return this.m_targetFrameName; 
            }
        }

        public string Url
        {
            get
            {
                return this.m_url;
            }
        }

        public int StatusCode
        {
            get
            {
                return this.m_statusCode;
            }
        }

        public object ActiveXInstance
        {
            get
            {
                return this.m_activeXInstance;
            }
        }
    }
}
