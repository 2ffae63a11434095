/*
 * Signs table service requests with the SharedKeyLite scheme, using an account name and key.
 * SignRequest stamps the current time in x-ms-date and gets the request's canonical string from
 * MessageCanonicalizer. It then adds an Authorization header whose signature ComputeMacSha
 * produces with HMAC-SHA256.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Security.Cryptography;

namespace TalraRo.AzureXplorer.Services.TableService
{
    internal class SharedKeyLiteCredentials
    {
        public string AccountName { get; private set; }
        public byte[] AccountKey { get; private set; }

        public SharedKeyLiteCredentials(string accountName, byte[] key)
        {
            AccountName = accountName;
            AccountKey = key;
        }

        public void SignRequest(HttpWebRequest request, string accountName)
        {
            if (request == null) throw new ArgumentNullException("request");

            var dateTime = MessageCanonicalizer.ConvertDateTimeToHttpString(DateTime.UtcNow);
            // The same date string goes into the header and into the canonical string, so the
            // signed time matches the sent one.
            request.Headers.Add("x-ms-date", dateTime);

            var canonicalizedString =
                MessageCanonicalizer.CanonicalizeHttpRequestForSharedKeyLite(request, accountName, dateTime);

            // The header takes the form SharedKeyLite, a space, AccountName from the constructor,
            // a colon and the signature. The canonical string, by contrast, uses the accountName
            // argument.
            request.Headers.Add("Authorization", string.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}", "SharedKeyLite", 
                AccountName, ComputeMacSha(canonicalizedString)));
        }

        private string ComputeMacSha(string canonicalizedString)
        {
            using (var hmacshA256 = new HMACSHA256(AccountKey))
            {
                // A 32-byte HMAC-SHA256 result always encodes to 44 Base64 characters.
                return Convert.ToBase64String(hmacshA256.ComputeHash(Encoding.UTF8.GetBytes(canonicalizedString)));
            }
        }
    }
}
