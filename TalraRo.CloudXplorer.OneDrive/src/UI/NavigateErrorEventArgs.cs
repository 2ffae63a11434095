/*
 * Cancelable event data for a failed browser navigation. It carries the URL, target frame name,
 * status code and the browser's ActiveX instance, all fixed at construction and exposed read-only.
 * CancelEventArgs supplies the Cancel flag.
 */
using System.ComponentModel;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    class NavigateErrorEventArgs : CancelEventArgs
    {
        string m_targetFrameName;
        string m_url;
        int m_statusCode;
        object m_activeXInstance;

        /// <summary>
        /// The URL comes first, then the target frame name, the reverse of the field order.
        /// </summary>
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
