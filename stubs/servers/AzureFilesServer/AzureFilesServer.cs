// Stand-in for the Azure File service: the REST operations the storage SDK sends, Shared Key and SAS (signature, permissions,
// start and expiry, stored policies) checked, in-memory store.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace TalraRo.Stubs.AzureFilesServer
{
    /// <summary>
    /// Serves one account path-style, http://host:port/{account}/{share}/{directories}/{file}, as the SDK
    /// sends for an endpoint given as an address.
    /// </summary>
    public class AzureFilesServer : IDisposable
    {
        public const string DevelopmentKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

        private readonly HttpListener listener = new HttpListener();
        private readonly string account;
        private readonly byte[] key;
        private readonly object gate = new object();
        private readonly Dictionary<string, Share> shares = new Dictionary<string, Share>(StringComparer.OrdinalIgnoreCase);
        private long etagCounter = DateTime.UtcNow.Ticks;

        private class Node
        {
            public bool IsDirectory;
            public byte[] Data = new byte[0];
            public long Length;
            public List<long[]> Ranges = new List<long[]>();
            public Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public DateTime Modified;
            public string ETag;
            public string CopyId, CopySource, CopyCompleted;
        }

        private class Share : Node
        {
            public int Quota = 5120;
            public string Acl;
            public readonly Dictionary<string, Node> Items = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
        }

        private class StatusException : Exception
        {
            public readonly int Status;
            public readonly string Code;

            public StatusException(int status, string code) : base(code)
            {
                Status = status;
                Code = code;
            }
        }

        public AzureFilesServer(string hostPort, string account, string key)
        {
            this.account = account;
            this.key = Convert.FromBase64String(key);
            listener.Prefixes.Add("http://" + hostPort + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Arguments: host:port [account [base64 key]].</summary>
        public static void Main(string[] args)
        {
            var hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10004";
            var name = args.Length > 1 ? args[1] : "devstoreaccount1";
            using (new AzureFilesServer(hostPort, name, args.Length > 2 ? args[2] : DevelopmentKey))
            {
                Console.WriteLine("Azure File service stand-in on http://{0}/{1}", hostPort, name);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                var raw = ctx.Request.RawUrl;
                var q = raw.IndexOf('?');
                var path = q < 0 ? raw : raw.Substring(0, q);
                var query = HttpUtility.ParseQueryString(q < 0 ? string.Empty : raw.Substring(q + 1));
                var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                if (segments.Length == 0 || segments[0] != account)
                    throw new StatusException(400, "InvalidUri");
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }

                Authorize(ctx.Request, path, query, segments);
                lock (gate)
                {
                    Dispatch(ctx, query, segments, body);
                }
            }
            catch (Exception ex)
            {
                var se = ex as StatusException ?? new StatusException(500, "InternalError");
                if (!(ex is StatusException))
                    Console.Error.WriteLine(ex);
                try
                {
                    res.StatusCode = se.Status;
                    res.Headers["x-ms-error-code"] = se.Code;
                    Send(ctx, ctx.Request.HttpMethod == "HEAD" ? null : Encoding.UTF8.GetBytes(
                        "<?xml version=\"1.0\" encoding=\"utf-8\"?><Error><Code>" + se.Code + "</Code><Message>" + SecurityElementEscape(se.Message) + "</Message></Error>"), "application/xml");
                }
                catch (Exception) { }
            }
        }

        private static string SecurityElementEscape(string value)
        {
            return System.Security.SecurityElement.Escape(value);
        }

        #region Authorization

        /// <summary>Checks the Shared Key signature, or a service or account SAS, against the account key.</summary>
        private void Authorize(HttpListenerRequest req, string path, NameValueCollection query, string[] segments)
        {
            var auth = req.Headers["Authorization"];
            if (auth != null && auth.StartsWith("SharedKey ", StringComparison.Ordinal))
            {
                var parts = auth.Substring(10).Split(new[] { ':' }, 2);
                if (parts.Length == 2 && parts[0] == account)
                {
                    var headers = req.Headers.AllKeys.Where(k => k.StartsWith("x-ms-", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(k => k.ToLowerInvariant(), StringComparer.Ordinal)
                        .Select(k => k.ToLowerInvariant() + ":" + req.Headers[k].Trim() + "\n");
                    var resource = new StringBuilder();
                    foreach (var name in query.AllKeys.Where(k => k != null).OrderBy(k => k.ToLowerInvariant(), StringComparer.Ordinal))
                        resource.Append("\n" + name.ToLowerInvariant() + ":" + string.Join(",", query.GetValues(name).OrderBy(v => v, StringComparer.Ordinal)));
                    var length = req.Headers["Content-Length"];
                    foreach (var resourcePath in new[] { path, path.Substring(account.Length + 1) })
                    {
                        foreach (var contentLength in new[] { length == "0" ? string.Empty : length, length })
                        {
                            var toSign = string.Join("\n", req.HttpMethod, req.Headers["Content-Encoding"], req.Headers["Content-Language"], contentLength,
                                req.Headers["Content-MD5"], req.Headers["Content-Type"], req.Headers["Date"], req.Headers["If-Modified-Since"], req.Headers["If-Match"],
                                req.Headers["If-None-Match"], req.Headers["If-Unmodified-Since"], req.Headers["Range"]) + "\n"
                                + string.Concat(headers) + "/" + account + (resourcePath.Length == 0 ? "/" : resourcePath) + resource;
                            if (Sign(toSign) == parts[1])
                                return;
                        }
                    }
                }
            }
            else if (query["sig"] != null)
            {
                string toSign;
                if (query["ss"] != null)
                {
                    toSign = string.Join("\n", account, query["sp"], query["ss"], query["srt"], query["st"], query["se"], query["sip"], query["spr"], query["sv"]) + "\n";
                }
                else
                {
                    var resource = "/file/" + account + "/" + (segments.Length > 1 ? segments[1] : string.Empty);
                    if (query["sr"] == "f")
                        resource += "/" + string.Join("/", segments.Skip(2));
                    toSign = string.Join("\n", query["sp"], query["st"], query["se"], resource, query["si"], query["sip"], query["spr"], query["sv"],
                        query["rscc"], query["rscd"], query["rsce"], query["rscl"], query["rsct"]);
                }

                // A stored policy of the share (si) gives the fields the signature leaves out.
                string permissions = query["sp"], start = query["st"], expiry = query["se"];
                if (query["si"] != null)
                {
                    XElement policy;
                    lock (gate)
                    {
                        Share share;
                        policy = segments.Length > 1 && shares.TryGetValue(segments[1], out share) && share.Acl != null
                            ? XDocument.Parse(share.Acl).Descendants("SignedIdentifier").FirstOrDefault(x => (string)x.Element("Id") == query["si"])?.Element("AccessPolicy")
                            : null;
                    }
                    if (policy == null)
                        throw new StatusException(403, "AuthenticationFailed");
                    permissions = permissions ?? (string)policy.Element("Permission");
                    start = start ?? (string)policy.Element("Start");
                    expiry = expiry ?? (string)policy.Element("Expiry");
                }

                // Like the service: an expiry is required and must lie ahead, a start must have passed, and the
                // permissions (and an account SAS's service and resource types) must cover the operation.
                var comp = query["comp"];
                var needed = req.HttpMethod == "GET" || req.HttpMethod == "HEAD" ? (comp == "list" ? "l" : "r")
                    : req.HttpMethod == "DELETE" ? "d" : comp == null ? "cw" : "w";
                var resourceType = segments.Length == 1 ? "s" : query["restype"] == "share" || comp == "list" ? "c" : "o";
                if (Sign(toSign) == query["sig"] && expiry != null && UtcTime(expiry) > DateTime.UtcNow && (start == null || UtcTime(start) <= DateTime.UtcNow))
                {
                    if (permissions != null && needed.Any(c => permissions.IndexOf(c) >= 0)
                        && (query["ss"] == null || (query["ss"].Contains("f") && (query["srt"] ?? string.Empty).Contains(resourceType))))
                        return;
                    throw new StatusException(403, "AuthorizationPermissionMismatch");
                }
            }

            throw new StatusException(403, "AuthenticationFailed");
        }

        private static DateTime UtcTime(string value)
        {
            DateTime time;
            return DateTime.TryParse(value, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out time) ? time : DateTime.MinValue;
        }

        private string Sign(string value)
        {
            using (var hmac = new HMACSHA256(key))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }

        #endregion

        private void Dispatch(HttpListenerContext ctx, NameValueCollection query, string[] segments, byte[] body)
        {
            var method = ctx.Request.HttpMethod;
            var restype = query["restype"];
            var comp = query["comp"];
            if (segments.Length == 1)
            {
                if (method == "GET" && comp == "list")
                {
                    ListShares(ctx, query);
                    return;
                }
                throw new StatusException(400, "UnsupportedHttpVerb");
            }

            if (restype == "share")
            {
                ShareRequest(ctx, method, comp, segments[1], body);
                return;
            }

            var share = GetShare(segments[1]);
            var path = string.Join("/", segments.Skip(2));
            if (restype == "directory")
                DirectoryRequest(ctx, method, comp, share, path, query);
            else if (segments.Length > 2)
                FileRequest(ctx, method, comp, share, path, body);
            else
                throw new StatusException(400, "InvalidUri");
        }

        private Share GetShare(string name)
        {
            Share share;
            if (!shares.TryGetValue(name, out share))
                throw new StatusException(404, "ShareNotFound");
            return share;
        }

        #region Shares

        private void ListShares(HttpListenerContext ctx, NameValueCollection query)
        {
            var prefix = query["prefix"] ?? string.Empty;
            var max = query["maxresults"] != null ? int.Parse(query["maxresults"]) : 5000;
            var list = shares.Values.Where(x => x.Properties["Name"].StartsWith(prefix, StringComparison.Ordinal)
                    && (query["marker"] == null || string.CompareOrdinal(x.Properties["Name"], query["marker"]) >= 0))
                .OrderBy(x => x.Properties["Name"], StringComparer.Ordinal).ToList();
            var includeMetadata = (query["include"] ?? string.Empty).Contains("metadata");
            var xml = new XElement("EnumerationResults", new XAttribute("ServiceEndpoint", ServiceEndpoint(ctx)),
                new XElement("Prefix", prefix),
                new XElement("Shares", list.Take(max).Select(s => new XElement("Share",
                    new XElement("Name", s.Properties["Name"]),
                    new XElement("Properties",
                        new XElement("Last-Modified", s.Modified.ToString("R")),
                        new XElement("Etag", s.ETag),
                        new XElement("Quota", s.Quota)),
                    includeMetadata ? new XElement("Metadata", s.Metadata.Select(m => new XElement(m.Key, m.Value))) : null))),
                new XElement("NextMarker", list.Count > max ? list[max].Properties["Name"] : string.Empty));
            SendXml(ctx, xml);
        }

        private void ShareRequest(HttpListenerContext ctx, string method, string comp, string name, byte[] body)
        {
            var req = ctx.Request;
            if (method == "PUT" && comp == null)
            {
                if (shares.ContainsKey(name))
                    throw new StatusException(409, "ShareAlreadyExists");
                var created = new Share { IsDirectory = true };
                created.Properties["Name"] = name;
                if (req.Headers["x-ms-share-quota"] != null)
                    created.Quota = int.Parse(req.Headers["x-ms-share-quota"]);
                SetMetadata(created, req);
                shares[name] = created;
                Touch(created);
                SendEmpty(ctx, 201, created);
                return;
            }

            var share = GetShare(name);
            switch (method + " " + comp)
            {
                case "DELETE ":
                    shares.Remove(name);
                    SendEmpty(ctx, 202, null);
                    return;
                case "GET ":
                case "HEAD ":
                case "GET metadata":
                case "HEAD metadata":
                    ctx.Response.Headers["x-ms-share-quota"] = share.Quota.ToString();
                    WriteMetadata(ctx, share);
                    SendEmpty(ctx, 200, share);
                    return;
                case "PUT metadata":
                    SetMetadata(share, req);
                    Touch(share);
                    SendEmpty(ctx, 200, share);
                    return;
                case "PUT properties":
                    if (req.Headers["x-ms-share-quota"] != null)
                        share.Quota = int.Parse(req.Headers["x-ms-share-quota"]);
                    Touch(share);
                    SendEmpty(ctx, 200, share);
                    return;
                case "GET acl":
                case "HEAD acl":
                    ctx.Response.Headers["ETag"] = share.ETag;
                    ctx.Response.Headers["Last-Modified"] = share.Modified.ToString("R");
                    Send(ctx, Encoding.UTF8.GetBytes(share.Acl ?? "<?xml version=\"1.0\" encoding=\"utf-8\"?><SignedIdentifiers />"), "application/xml");
                    return;
                case "PUT acl":
                    share.Acl = body.Length > 0 ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : null;
                    Touch(share);
                    SendEmpty(ctx, 200, share);
                    return;
                case "GET stats":
                    var bytes = share.Items.Values.Where(x => !x.IsDirectory).Sum(x => x.Length);
                    SendXml(ctx, new XElement("ShareStats", new XElement("ShareUsage", (bytes + (1L << 30) - 1) >> 30)));
                    return;
            }

            throw new StatusException(400, "UnsupportedQueryParameter");
        }

        #endregion

        #region Directories

        private void DirectoryRequest(HttpListenerContext ctx, string method, string comp, Share share, string path, NameValueCollection query)
        {
            var req = ctx.Request;
            if (method == "GET" && comp == "list")
            {
                if (path.Length > 0)
                    GetNode(share, path, true);
                var prefix = path.Length == 0 ? string.Empty : path + "/";
                var max = query["maxresults"] != null ? int.Parse(query["maxresults"]) : 5000;
                var entries = share.Items.Where(x => x.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && x.Key.IndexOf('/', prefix.Length) < 0)
                    .Select(x => new { Name = x.Key.Substring(prefix.Length), Node = x.Value })
                    .Where(x => query["prefix"] == null || x.Name.StartsWith(query["prefix"], StringComparison.Ordinal))
                    .Where(x => query["marker"] == null || string.CompareOrdinal(x.Name, query["marker"]) >= 0)
                    .OrderBy(x => x.Name, StringComparer.Ordinal).ToList();
                SendXml(ctx, new XElement("EnumerationResults",
                    new XAttribute("ServiceEndpoint", ServiceEndpoint(ctx)), new XAttribute("ShareName", share.Properties["Name"]), new XAttribute("DirectoryPath", path),
                    new XElement("Entries", entries.Take(max).Select(x => x.Node.IsDirectory
                        ? new XElement("Directory", new XElement("Name", x.Name), new XElement("Properties"))
                        : new XElement("File", new XElement("Name", x.Name), new XElement("Properties", new XElement("Content-Length", x.Node.Length))))),
                    new XElement("NextMarker", entries.Count > max ? entries[max].Name : string.Empty)));
                return;
            }

            if (method == "PUT" && comp == null)
            {
                if (path.Length == 0 || share.Items.ContainsKey(path))
                    throw new StatusException(409, "ResourceAlreadyExists");
                CheckParent(share, path);
                var created = new Node { IsDirectory = true };
                SetMetadata(created, req);
                share.Items[path] = created;
                Touch(created);
                SendEmpty(ctx, 201, created);
                return;
            }

            var dir = path.Length == 0 ? share : GetNode(share, path, true);
            switch (method + " " + comp)
            {
                case "DELETE ":
                    if (path.Length == 0)
                        throw new StatusException(400, "InvalidUri");
                    if (share.Items.Keys.Any(k => k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)))
                        throw new StatusException(409, "DirectoryNotEmpty");
                    share.Items.Remove(path);
                    SendEmpty(ctx, 202, null);
                    return;
                case "GET ":
                case "HEAD ":
                case "GET metadata":
                case "HEAD metadata":
                    WriteMetadata(ctx, dir);
                    SendEmpty(ctx, 200, dir);
                    return;
                case "PUT metadata":
                    SetMetadata(dir, req);
                    Touch(dir);
                    SendEmpty(ctx, 200, dir);
                    return;
            }

            throw new StatusException(400, "UnsupportedQueryParameter");
        }

        private static Node GetNode(Share share, string path, bool directory)
        {
            Node node;
            if (!share.Items.TryGetValue(path, out node) || node.IsDirectory != directory)
                throw new StatusException(404, directory ? "ResourceNotFound" : "ResourceNotFound");
            return node;
        }

        private static void CheckParent(Share share, string path)
        {
            var slash = path.LastIndexOf('/');
            Node parent;
            if (slash > 0 && (!share.Items.TryGetValue(path.Substring(0, slash), out parent) || !parent.IsDirectory))
                throw new StatusException(404, "ParentNotFound");
        }

        #endregion

        #region Files

        private static readonly string[] ContentHeaders = { "Content-Type", "Content-Encoding", "Content-Language", "Cache-Control", "Content-Disposition", "Content-MD5" };

        private void FileRequest(HttpListenerContext ctx, string method, string comp, Share share, string path, byte[] body)
        {
            var req = ctx.Request;
            if (method == "PUT" && comp == null && req.Headers["x-ms-copy-source"] != null)
            {
                CopyFile(ctx, share, path, req.Headers["x-ms-copy-source"]);
                return;
            }

            if (method == "PUT" && comp == null)
            {
                CheckParent(share, path);
                Node existing;
                if (share.Items.TryGetValue(path, out existing) && existing.IsDirectory)
                    throw new StatusException(409, "ResourceTypeMismatch");
                var created = new Node { Length = long.Parse(req.Headers["x-ms-content-length"] ?? "0") };
                created.Data = new byte[created.Length];
                SetContentHeaders(created, req);
                SetMetadata(created, req);
                share.Items[path] = created;
                Touch(created);
                SendEmpty(ctx, 201, created);
                return;
            }

            var file = GetNode(share, path, false);
            switch (method + " " + comp)
            {
                case "DELETE ":
                    share.Items.Remove(path);
                    SendEmpty(ctx, 202, null);
                    return;
                case "GET ":
                    GetFile(ctx, file);
                    return;
                case "HEAD ":
                    WriteFileHeaders(ctx, file);
                    ctx.Response.Headers["x-ms-type"] = "File";
                    SendEmpty(ctx, 200, file, file.Length);
                    return;
                case "GET metadata":
                case "HEAD metadata":
                    WriteMetadata(ctx, file);
                    SendEmpty(ctx, 200, file);
                    return;
                case "PUT metadata":
                    SetMetadata(file, req);
                    Touch(file);
                    SendEmpty(ctx, 200, file);
                    return;
                case "PUT properties":
                    if (req.Headers["x-ms-content-length"] != null)
                        Resize(file, long.Parse(req.Headers["x-ms-content-length"]));
                    SetContentHeaders(file, req);
                    Touch(file);
                    SendEmpty(ctx, 200, file);
                    return;
                case "PUT range":
                    PutRange(file, req, body);
                    Touch(file);
                    if (req.Headers["x-ms-write"] == "update")
                    {
                        using (var md5 = MD5.Create())
                            ctx.Response.Headers["Content-MD5"] = Convert.ToBase64String(md5.ComputeHash(body));
                    }
                    SendEmpty(ctx, 201, file);
                    return;
                case "GET rangelist":
                    ctx.Response.Headers["x-ms-content-length"] = file.Length.ToString();
                    SendXml(ctx, new XElement("Ranges", file.Ranges.Select(r => new XElement("Range", new XElement("Start", r[0]), new XElement("End", r[1])))), file);
                    return;
                case "PUT copy":
                    throw new StatusException(409, "NoPendingCopyOperation");
            }

            throw new StatusException(400, "UnsupportedQueryParameter");
        }

        private static long[] ParseRange(string value, long length)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            var parts = value.Substring(value.IndexOf('=') + 1).Split('-');
            var start = long.Parse(parts[0]);
            var end = parts.Length > 1 && parts[1].Length > 0 ? long.Parse(parts[1]) : length - 1;
            return new[] { start, end };
        }

        private void GetFile(HttpListenerContext ctx, Node file)
        {
            var req = ctx.Request;
            var range = ParseRange(req.Headers["x-ms-range"] ?? req.Headers["Range"], file.Length);
            WriteFileHeaders(ctx, file);
            if (range == null)
            {
                Send(ctx, file.Data.Take((int)file.Length).ToArray(), file.Properties.ContainsKey("Content-Type") ? file.Properties["Content-Type"] : "application/octet-stream", file, true);
                return;
            }

            if (range[0] >= file.Length)
                throw new StatusException(416, "InvalidRange");
            var end = Math.Min(range[1], file.Length - 1);
            var data = new byte[end - range[0] + 1];
            Array.Copy(file.Data, range[0], data, 0, data.Length);
            ctx.Response.StatusCode = 206;
            ctx.Response.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", range[0], end, file.Length);
            if (req.Headers["x-ms-range-get-content-md5"] == "true")
            {
                using (var md5 = MD5.Create())
                    ctx.Response.Headers["Content-MD5"] = Convert.ToBase64String(md5.ComputeHash(data));
            }
            Send(ctx, data, file.Properties.ContainsKey("Content-Type") ? file.Properties["Content-Type"] : "application/octet-stream", file, true);
        }

        private static void PutRange(Node file, HttpListenerRequest req, byte[] body)
        {
            var range = ParseRange(req.Headers["x-ms-range"] ?? req.Headers["Range"], file.Length);
            if (range == null || range[1] >= file.Length || range[0] > range[1])
                throw new StatusException(416, "InvalidRange");
            var clear = req.Headers["x-ms-write"] == "clear";
            if (!clear && body.Length != range[1] - range[0] + 1)
                throw new StatusException(400, "InvalidHeaderValue");
            if (clear)
                Array.Clear(file.Data, (int)range[0], (int)(range[1] - range[0] + 1));
            else
                Array.Copy(body, 0, file.Data, range[0], body.Length);

            // Written ranges are kept merged and sorted; a cleared range is cut out of them.
            var kept = new List<long[]>();
            foreach (var r in file.Ranges)
            {
                if (r[1] < range[0] || r[0] > range[1])
                    kept.Add(r);
                else
                {
                    if (r[0] < range[0]) kept.Add(new[] { r[0], range[0] - 1 });
                    if (r[1] > range[1]) kept.Add(new[] { range[1] + 1, r[1] });
                }
            }
            if (!clear)
                kept.Add(range);
            kept.Sort((a, b) => a[0].CompareTo(b[0]));
            file.Ranges = new List<long[]>();
            foreach (var r in kept)
            {
                if (file.Ranges.Count > 0 && file.Ranges[file.Ranges.Count - 1][1] + 1 >= r[0])
                    file.Ranges[file.Ranges.Count - 1][1] = Math.Max(file.Ranges[file.Ranges.Count - 1][1], r[1]);
                else
                    file.Ranges.Add(new[] { r[0], r[1] });
            }
        }

        private static void Resize(Node file, long length)
        {
            var data = file.Data;
            Array.Resize(ref data, (int)length);
            if (length < file.Length)
                file.Ranges = file.Ranges.Where(r => r[0] < length).Select(r => new[] { r[0], Math.Min(r[1], length - 1) }).ToList();
            file.Data = data;
            file.Length = length;
        }

        /// <summary>Copies synchronously, from this account's store or, for another service, by reading the source address.</summary>
        private void CopyFile(HttpListenerContext ctx, Share share, string path, string source)
        {
            CheckParent(share, path);
            var uri = new Uri(source);
            var segments = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            Node copy;
            var local = uri.Authority == ctx.Request.Url.Authority && segments.Length > 2 && segments[0] == account;
            if (local)
            {
                var from = GetNode(GetShare(segments[1]), string.Join("/", segments.Skip(2)), false);
                copy = new Node { Length = from.Length, Data = (byte[])from.Data.Clone(), Ranges = from.Ranges.Select(r => (long[])r.Clone()).ToList() };
                foreach (var p in from.Properties) copy.Properties[p.Key] = p.Value;
                foreach (var m in from.Metadata) copy.Metadata[m.Key] = m.Value;
            }
            else
            {
                Monitor.Exit(gate);
                byte[] data;
                string contentType;
                try
                {
                    using (var client = new WebClient())
                    {
                        data = client.DownloadData(uri);
                        contentType = client.ResponseHeaders["Content-Type"];
                    }
                }
                catch (WebException)
                {
                    throw new StatusException(404, "CannotVerifyCopySource");
                }
                finally
                {
                    Monitor.Enter(gate);
                }
                copy = new Node { Length = data.Length, Data = data };
                if (data.Length > 0) copy.Ranges.Add(new long[] { 0, data.Length - 1 });
                if (contentType != null) copy.Properties["Content-Type"] = contentType;
            }

            if (ctx.Request.Headers.AllKeys.Any(k => k.StartsWith("x-ms-meta-", StringComparison.OrdinalIgnoreCase)))
                SetMetadata(copy, ctx.Request);
            copy.CopyId = Guid.NewGuid().ToString();
            copy.CopySource = source;
            copy.CopyCompleted = DateTime.UtcNow.ToString("R");
            share.Items[path] = copy;
            Touch(copy);
            ctx.Response.Headers["x-ms-copy-id"] = copy.CopyId;
            ctx.Response.Headers["x-ms-copy-status"] = "success";
            SendEmpty(ctx, 202, copy);
        }

        private static void SetContentHeaders(Node node, HttpListenerRequest req)
        {
            // Set File Properties clears the content headers a request leaves out.
            foreach (var name in ContentHeaders)
            {
                var value = req.Headers["x-ms-" + name.ToLowerInvariant()];
                if (value != null)
                    node.Properties[name] = value;
                else
                    node.Properties.Remove(name);
            }
        }

        private static void WriteFileHeaders(HttpListenerContext ctx, Node file)
        {
            var headers = ctx.Response.Headers;
            foreach (var name in ContentHeaders.Where(n => n != "Content-Type" && file.Properties.ContainsKey(n)))
                headers[name] = file.Properties[name];
            if (file.CopyId != null)
            {
                headers["x-ms-copy-id"] = file.CopyId;
                headers["x-ms-copy-source"] = file.CopySource;
                headers["x-ms-copy-status"] = "success";
                headers["x-ms-copy-progress"] = file.Length + "/" + file.Length;
                headers["x-ms-copy-completion-time"] = file.CopyCompleted;
            }
            WriteMetadata(ctx, file);
        }

        #endregion

        #region Common

        private void Touch(Node node)
        {
            node.Modified = DateTime.UtcNow;
            node.ETag = "\"0x" + Interlocked.Increment(ref etagCounter).ToString("X") + "\"";
        }

        private static void SetMetadata(Node node, HttpListenerRequest req)
        {
            node.Metadata.Clear();
            foreach (var name in req.Headers.AllKeys.Where(k => k.StartsWith("x-ms-meta-", StringComparison.OrdinalIgnoreCase)))
                node.Metadata[name.Substring(10)] = req.Headers[name];
        }

        private static void WriteMetadata(HttpListenerContext ctx, Node node)
        {
            foreach (var m in node.Metadata)
                ctx.Response.Headers["x-ms-meta-" + m.Key] = m.Value;
        }

        private string ServiceEndpoint(HttpListenerContext ctx)
        {
            return "http://" + ctx.Request.Url.Authority + "/" + account + "/";
        }

        private void SendXml(HttpListenerContext ctx, XElement xml, Node node = null)
        {
            Send(ctx, Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml.ToString(SaveOptions.DisableFormatting)), "application/xml", node);
        }

        private static void SendEmpty(HttpListenerContext ctx, int status, Node node, long length = 0)
        {
            ctx.Response.StatusCode = status;
            Send(ctx, null, null, node, false, length);
        }

        private static void Send(HttpListenerContext ctx, byte[] body, string contentType, Node node = null, bool isFile = false, long length = 0)
        {
            var res = ctx.Response;
            res.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
            res.Headers["x-ms-version"] = ctx.Request.Headers["x-ms-version"] ?? "2018-03-28";
            if (node != null && node.ETag != null)
            {
                res.Headers["ETag"] = node.ETag;
                res.Headers["Last-Modified"] = node.Modified.ToString("R");
            }
            if (contentType != null)
                res.ContentType = contentType;
            res.ContentLength64 = body != null ? body.Length : length;
            if (body != null && ctx.Request.HttpMethod != "HEAD")
                res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }

        #endregion
    }
}
