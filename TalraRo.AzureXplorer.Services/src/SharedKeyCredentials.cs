namespace TalraRo.AzureXplorer.Services
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Represents shared key credentials.
    /// </summary>
    internal class SharedKeyCredentials
    {
        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        public byte[] AccountKey { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedKeyCredentials"/> class.
        /// </summary>
        public SharedKeyCredentials()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedKeyCredentials"/> class.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="key">The account key.</param>
        public SharedKeyCredentials(string accountName, byte[] key)
        {
            // The key is the raw decoded account key bytes; it is stored without being copied.
            this.AccountName = accountName;
            this.AccountKey = key;
        }

        /// <summary>
        /// Signs the table request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void SignTableRequest(HttpWebRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Table requests use their own canonicalization, so each service type must call the
            // matching sign method.
            string canonicalizedString = MessageCanonicalizer.CanonicalizeTableHttpRequest(request, AccountName);

            // The header has the form "SharedKey account:signature". It is added, not set, so
            // signing one request twice adds a second Authorization value.
            request.Headers.Add("Authorization", string.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}", "SharedKey", AccountName, ComputeMacSha(canonicalizedString)));
        }

        /// <summary>
        /// Signs the request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void SignRequest(HttpWebRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Sign the canonicalized resource for shared key authentication
            string canonicalizedString = MessageCanonicalizer.CanonicalizeHttpRequest(request, AccountName);

            // Set HTTP 'Authorization' header to shared key
            request.Headers.Add("Authorization", string.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}", "SharedKey", AccountName, ComputeMacSha(canonicalizedString)));
        }

        /// <summary>
        /// Computes the HMAC sha.
        /// </summary>
        /// <param name="canonicalizedString">The canonicalized string.</param>
        /// <returns>Base-64 encoded HMAC sha</returns>
        public string ComputeMacSha(string canonicalizedString)
        {
            // HMAC-SHA256 keyed with the account key over the UTF-8 bytes of the canonical string,
            // returned as base64.
            using (HMACSHA256 hashMacSha256 = new HMACSHA256(this.AccountKey))
            {
                return Convert.ToBase64String(hashMacSha256.ComputeHash(Encoding.UTF8.GetBytes(canonicalizedString)));
            }
        }
    }
}
