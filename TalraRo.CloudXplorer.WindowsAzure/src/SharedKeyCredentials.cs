/*
 * Signs HTTP requests with the account's Shared Key. The request is canonicalized together with
 * the account name, and the UTF-8 bytes of that string are hashed with HMAC-SHA256 under the
 * account key. The Base64 result is then added as an Authorization header.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

using System.Net;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    class SharedKeyCredentials
    {
        #region Public Properties
        public string AccountName { get; set; }
        public byte[] AccountKey { get; set; }
        #endregion

        #region Constructors
        public SharedKeyCredentials() { }

        public SharedKeyCredentials(string accountName, byte[] key)
        {
            AccountName = accountName;
            AccountKey = key;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Specifies SharedKey authentication for a request.
        /// </summary>
        /// <param name="request">The request to sign.</param>
        public void SignRequest(HttpWebRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var canonicalizedString = MessageCanonicalizer.CanonicalizeHttpRequest(request, AccountName);

            // The header value has the form "SharedKey account:signature". Every header the
            // canonicalizer reads must already be set, because anything added afterwards is not
            // covered by the signature.
            request.Headers.Add("Authorization",
                String.Format(
                    CultureInfo.InvariantCulture,
                    "{0} {1}:{2}",
                    new object[] { "SharedKey", AccountName, ComputeMacSha(canonicalizedString) }));
        }

        public string ComputeMacSha(string canonicalizedString)
        {
            // AccountKey holds the raw key bytes; a null key makes this constructor throw.
            using (var hMacSha = new HMACSHA256(AccountKey))
            {
                var bytes = Encoding.UTF8.GetBytes(canonicalizedString);
                var sig = hMacSha.ComputeHash(bytes);
                return Convert.ToBase64String(sig);
            }
        }
        #endregion
    }
}
