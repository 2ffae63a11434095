/*
 * Builds one URL per selected GsObject and joins them with newlines. Each URL is presigned when an
 * expiration is given and is the plain object URI otherwise. Its scheme is forced to the chosen
 * protocol, and a generation parameter is added for non-current versions.
 */
using System.Linq;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal class SignaturesController
    {
        public SignaturesModel Model { get; private set; }

        public SignaturesController(object[] items)
        {
            Model = new SignaturesModel(items);
        }

        public string CreateSignatures(string protocol, string verb, System.DateTime? expiration)
        {
            return string.Join(System.Environment.NewLine,
                Model.Items.Cast<GsObject>().Select(x =>
            {
                string value = expiration.HasValue ? x.GetPresignedUrl(expiration, verb) : x.Uri;

                // Any protocol other than "http", compared case-insensitively, yields https.
                if ("http".Equals(protocol, System.StringComparison.OrdinalIgnoreCase))
                    value = value.Replace("https://", "http://");
                else
                    value = value.Replace("http://", "https://");

                // A "live" object is the current/active version, while an outdated object is known as "non-current".

                if (x.Properties.IsLive != null)
                {
                    if (!x.Properties.IsLive.Value)
                    {
                        if (!value.Contains('?'))
                            value += "?";
                        else
                            value += "&";

                        value += "generation=" + x.Properties.VersionId;
                    }
                }

                return value;
            }));
        }

    }
}
