using System;
using System.Net;
using System.Xml.Linq;

namespace TalraRo.Updater.Net
{
    /// <summary>
    /// Asks the update site whether a newer release of a product exists.
    /// </summary>
    internal class UpdateClient
    {
        /// <summary>
        /// The vendor's update site; the setting UpdateUrl in the program's .config replaces it.
        /// </summary>
        public const string DefaultUpdateUrl = "http://talraro.com/update";

        public Uri UpdateUrl { get; private set; }

        public UpdateClient(string updateUrl)
        {
            UpdateUrl = new Uri(string.IsNullOrEmpty(updateUrl) ? DefaultUpdateUrl : updateUrl);
        }

        /// <summary>
        /// Asks for the release after <paramref name="version"/> of <paramref name="product"/>. The site
        /// answers &lt;update version="..." location="..."/&gt;, or &lt;update/&gt; when there is none; an
        /// update's version and download location are stored in <paramref name="propertyBag"/>.
        /// </summary>
        public bool CheckForUpdate(string product, Version version, PropertyBag propertyBag)
        {
            string query = "?product=" + Uri.EscapeDataString(product) + "&version=" + Uri.EscapeDataString(version.ToString());
            using (var client = new WebClient())
            {
                var update = XElement.Parse(client.DownloadString(new Uri(UpdateUrl, query)));
                var updateVersion = (string)update.Attribute("version");
                if (string.IsNullOrEmpty(updateVersion) || new Version(updateVersion) <= version)
                    return false;

                propertyBag.Set(Property.UpdateVersion, new Version(updateVersion));
                propertyBag.Set(Property.UpdateLocation, new Uri(UpdateUrl, (string)update.Attribute("location")).ToString());
                return true;
            }
        }
    }
}
