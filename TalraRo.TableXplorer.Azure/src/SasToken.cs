using System;
using System.Linq;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// The parts of a shared access signature URI that the table listing needs.
    /// </summary>
    internal class SasToken
    {
        public SasToken(string sasUri)
        {
            if (string.IsNullOrEmpty(sasUri))
            {
                throw new ArgumentNullException("sasUri");
            }

            var uri = new Uri(sasUri);
            var parameters = uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => Uri.UnescapeDataString(x[0]), x => x.Length > 1 ? Uri.UnescapeDataString(x[1]) : string.Empty, StringComparer.OrdinalIgnoreCase);

            string value;
            // A table SAS names its table with "tn"; an account SAS has none.
            Object = parameters.TryGetValue("tn", out value) && !string.IsNullOrEmpty(value) ? value : null;
        }

        /// <summary>
        /// The table the token is for, or null for an account token.
        /// </summary>
        public string Object { get; private set; }
    }
}
