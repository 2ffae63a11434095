/*
 * Works at account level against the storage service: it lists the project's buckets and creates a
 * bucket, each through an HTTP request signed with an Authorization header built from an
 * AuthContext. One static Authentication instance is shared by all GsStorage instances and by the
 * static signing helpers, which GsFolder also calls. Response handling runs in callbacks that fill
 * local results, and the methods return those results once the request task completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.XPath;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    internal class GsStorage
    {
        public const string BaseUri = "storage.googleapis.com";

        /// <summary>
        /// Created once in the static constructor, so every account's token lookup goes through
        /// this one instance.
        /// </summary>
        public static Authentication Auth { get; private set; }

        static GsStorage()
        {
            Auth = new Authentication();
        }

        public IStorageAccount Account { get; private set; }

        public GsStorage(IStorageAccount acc)
        {
            if (acc == null) throw new ArgumentNullException("acc");
            Account = acc;
        }

        public static async Task SignRequestAsync(IStorageAccount account, HttpWebRequest request)
        {
            // Passes the application-wide HandleRef as the owner given to the authentication
            // layer.
            await SignRequestAsync(ApplicationHelper.HandleRef, account, request);
        }

        public static async Task SignRequestAsync(
            HandleRef owner,
            IStorageAccount account,
            HttpWebRequest request)
        {
            if (account == null) throw new ArgumentNullException("account");
            if (request == null) throw new ArgumentNullException("request");

            AuthContext ctx;
            // Keeps awaiting contexts from Auth until a non-null one arrives; the method does not
            // return before then.
            while ((ctx = await Auth.GetContext(owner, account)) == null) { }

            // The header value is the token type and the token separated by a space, e.g. "Bearer
            // abc" for type "Bearer" and token "abc".
            request.Headers["Authorization"] = ctx.TokenType + " " + ctx.AccessToken;
        }

        Uri MakeBucketUri(string bucket)
        {
            // No separator is inserted, so AccountInfo.BaseUri must already end where the bucket
            // name belongs, for example with a trailing slash.
            return new Uri(string.Format(
                "{0}{1}", Account.AccountInfo.BaseUri, bucket));
        }

        public async Task<IEnumerable<GsBucket>> ListBucketsAsync()
        {
            var buckets = new List<GsBucket>();

            var request = Request.Get(Account.AccountInfo.BaseUri, null);
            // The project id is taken from the account's AdditionalInfo; bucket creation sends the
            // same header.
            request.Headers.Add("x-goog-project-id", Account.AccountInfo.AdditionalInfo);

            await RequestHelper.SendRequestAsync(
                request,
                async () => await SignRequestAsync(Account, request),
                response =>
                {
                    // Only a 200 response is parsed; with any other status this callback leaves
                    // the list empty.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            XmlNamespaceManager ns;
                            var xml = Response.GetXmlFromResponseStream(stream, out ns);
                            foreach (XmlNode node in xml.SelectNodes("//ns:Buckets/ns:Bucket", ns))
                            {
                                var name = XmlHelper.GetNodeStringValue(node, "ns:Name", ns);
                                // Bucket nodes without a name are skipped, and a null creation
                                // date becomes the default DateTime through GetValueOrDefault.
                                if (!string.IsNullOrEmpty(name))
                                {
                                    buckets.Add(new GsBucket(Account, new BucketProperties(name)
                                    {
                                        CreatedAt = XmlHelper.GetNodeDateTimeValue(
                                            node, "ns:CreationDate", true, ns).GetValueOrDefault()
                                    }));
                                }
                            }
                        }
                    }
                });

            return buckets;
        }

        public async Task<GsBucket> CreateBucketAsync(string name, GsRegion region, GsStorageClass storageClass)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            // Values outside Default..SecondTokyo in the enum's numeric order are rejected,
            // including undefined casts.
            if (region < GsRegion.Default || region > GsRegion.SecondTokyo)
            {
                throw new ArgumentOutOfRangeException("region");
            }

            var request = Request.Put(MakeBucketUri(name), null);
            request.Headers.Add("x-goog-project-id", Account.AccountInfo.AdditionalInfo);

            Stream stream = null;
            // A configuration body is built only for a non-default region or a storage class
            // ranked above Standard; otherwise stream stays null and the PUT carries no body.
            if (region != GsRegion.Default || storageClass > GsStorageClass.Standard)
            {
                stream = Request.GetRequestXml(
                    request,
                    writer =>
                    {
                        writer.WriteStartElement("CreateBucketConfiguration");

                        if (region != GsRegion.Default)
                        {
                            // The location is the enum member name in upper case, so SecondTokyo
                            // becomes "SECONDTOKYO".
                            writer.WriteElementString(
                                "LocationConstraint", region.ToString().ToUpperInvariant());
                        }

                        // Only Reduced, Nearline and Coldline map to a StorageClass element; any
                        // other class above Standard yields a configuration without one.
                        if (storageClass == GsStorageClass.Reduced)
                        {
                            writer.WriteElementString("StorageClass", "DURABLE_REDUCED_AVAILABILITY");
                        }
                        else if (storageClass == GsStorageClass.Nearline)
                        {
                            writer.WriteElementString("StorageClass", "NEARLINE");
                        }
                        else if (storageClass == GsStorageClass.Coldline)
                        {
                            writer.WriteElementString("StorageClass", "COLDLINE");
                        }

                        writer.WriteEndElement();
                    });
            }

            GsBucket bucket = null;

            await RequestHelper.SendRequestAsync(request, stream,
                async () => await SignRequestAsync(Account, request),
                response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // CreatedAt comes from the local clock when the response arrives, not from
                        // the server; for any status other than 200 the method returns null.
                        bucket = new GsBucket(Account, new BucketProperties(name)
                        {
                            CreatedAt = DateTime.UtcNow
                        });
                    }
                });

            return bucket;
        }
    }
}
