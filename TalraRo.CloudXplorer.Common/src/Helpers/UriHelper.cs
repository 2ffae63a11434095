/*
 * Builds the URI string shown to the user. When the account sets its own domain name, that domain
 * replaces the host, and '#' is escaped so it stays part of the text.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Helpers
{
	public static class UriHelper
	{
        public static string EscapeSpecialChars(string uri)
        {
            if (!string.IsNullOrEmpty(uri))
            {
                return uri.Replace("#", "%23");
            }
            return uri;
        }

        /// <summary>
        /// 获取显示在界面中的URI
        /// </summary>
        public static string GetDisplayUri(IStorageAccount account, string uri)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentNullException("uri");
            }

            var domainName = account.AccountInfo.DomainName;

            if (!string.IsNullOrEmpty(domainName))
            {
                if (!domainName.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && !domainName.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    domainName = (account.AccountInfo.UseHttps ? "https://" : "http://") + domainName;
                }
                domainName = domainName.TrimEnd('/');
                var url = new Uri(uri);
                return EscapeSpecialChars(domainName + url.PathAndQuery + url.Fragment);
            }

            // With no custom domain, the uri is only normalized by Uri and then escaped.
            return EscapeSpecialChars(new Uri(uri).AbsoluteUri);
        }
	}
}
