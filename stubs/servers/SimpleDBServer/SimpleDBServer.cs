// Stand-in for the Amazon SimpleDB service: request handling, signature check and the domain store.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TalraRo.Stubs.SimpleDBServer
{
    public class SimpleDBException : Exception
    {
        public SimpleDBException(string code, string message, int status = 400) : base(message)
        {
            Code = code;
            Status = status;
        }

        public string Code { get; private set; }
        public int Status { get; private set; }
    }

    /// <summary>
    /// One item: attribute name -> values (a set per name, in insertion order).
    /// </summary>
    public class SdbItem
    {
        public SdbItem(string name) { Name = name; }
        public string Name { get; private set; }
        public Dictionary<string, List<string>> Attributes { get; } = new Dictionary<string, List<string>>(StringComparer.Ordinal);

        public IList<string> Values(string name)
        {
            List<string> values;
            return Attributes.TryGetValue(name, out values) ? values : (IList<string>)new string[0];
        }
    }

    public class SimpleDBServer
    {
        internal static readonly XNamespace Ns = "http://sdb.amazonaws.com/doc/2009-04-15/";
        private static readonly Regex DomainNameRegex = new Regex(@"^[a-zA-Z0-9_\-\.]{3,255}$");
        private const int MaxBatchItems = 25;
        private const int MaxAttributesPerItem = 256;

        private readonly HttpListener m_listener = new HttpListener();
        private readonly SortedDictionary<string, SortedDictionary<string, SdbItem>> m_domains =
            new SortedDictionary<string, SortedDictionary<string, SdbItem>>(StringComparer.Ordinal);

        public SimpleDBServer(string address)
        {
            m_listener.Prefixes.Add("http://" + address + "/");
        }

        /// <summary>access key -> secret key; when empty, any signature is accepted.</summary>
        public Dictionary<string, string> Credentials { get; } = new Dictionary<string, string>();

        public void Start()
        {
            m_listener.Start();
            m_listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.EndGetContext(ar);
                m_listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            XDocument doc;
            int status = 200;
            var requestId = Guid.NewGuid().ToString();
            try
            {
                var p = ReadParameters(context.Request);
                CheckSignature(context.Request, p);
                lock (m_domains)
                {
                    doc = Handle(p, requestId);
                }
            }
            catch (Exception e)
            {
                var sdb = e as SimpleDBException ?? new SimpleDBException("InternalError", e.Message, 500);
                status = sdb.Status;
                doc = new XDocument(new XElement("Response",
                    new XElement("Errors", new XElement("Error",
                        new XElement("Code", sdb.Code), new XElement("Message", sdb.Message), new XElement("BoxUsage", "0.0000219907"))),
                    new XElement("RequestID", requestId)));
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(doc.Declaration + doc.ToString(SaveOptions.DisableFormatting));
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // client went away
            }
        }

        private static NameValueCollection ReadParameters(HttpListenerRequest request)
        {
            var p = new NameValueCollection();
            Parse(request.Url.Query.TrimStart('?'), p);
            if (request.HttpMethod == "POST" && request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    Parse(reader.ReadToEnd(), p);
                }
            }
            return p;
        }

        /// <summary>application/x-www-form-urlencoded pairs (System.Web stays out: it swaps the host's configuration).</summary>
        private static void Parse(string text, NameValueCollection p)
        {
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var key = i < 0 ? pair : pair.Substring(0, i);
                var value = i < 0 ? "" : pair.Substring(i + 1);
                p.Add(Uri.UnescapeDataString(key.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }
        }

        /// <summary>Signature version 2 (HmacSHA256 or HmacSHA1) over method, host, path and the sorted parameters.</summary>
        private void CheckSignature(HttpListenerRequest request, NameValueCollection p)
        {
            if (Credentials.Count == 0)
            {
                return;
            }
            string secret;
            if (p["AWSAccessKeyId"] == null || !Credentials.TryGetValue(p["AWSAccessKeyId"], out secret))
            {
                throw new SimpleDBException("AuthFailure", "AWS was not able to validate the provided access credentials.", 403);
            }
            var query = string.Join("&", p.AllKeys.Where(k => k != "Signature").OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => Encode(k) + "=" + Encode(p[k])));
            var toSign = request.HttpMethod + "\n" + (request.Headers["Host"] ?? "").ToLowerInvariant() + "\n" + request.Url.AbsolutePath + "\n" + query;
            HMAC hmac = p["SignatureMethod"] == "HmacSHA1" ? (HMAC)new HMACSHA1(Encoding.UTF8.GetBytes(secret)) : new HMACSHA256(Encoding.UTF8.GetBytes(secret));
            using (hmac)
            {
                var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
                if (expected != p["Signature"])
                {
                    throw new SimpleDBException("SignatureDoesNotMatch", "The request signature we calculated does not match the signature you provided.", 403);
                }
            }
        }

        private static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    sb.Append(c);
                else
                    sb.Append('%').Append(((int)b).ToString("X2"));
            }
            return sb.ToString();
        }

        private XDocument Handle(NameValueCollection p, string requestId)
        {
            var action = p["Action"];
            var result = new XElement(Ns + (action + "Result"));
            switch (action)
            {
                case "ListDomains": ListDomains(p, result); break;
                case "CreateDomain":
                    var name = Required(p, "DomainName");
                    if (!DomainNameRegex.IsMatch(name))
                        throw new SimpleDBException("InvalidParameterValue", "Value (" + name + ") for parameter DomainName is invalid.");
                    if (!m_domains.ContainsKey(name)) m_domains[name] = new SortedDictionary<string, SdbItem>(StringComparer.Ordinal);
                    result = null;
                    break;
                case "DeleteDomain": m_domains.Remove(Required(p, "DomainName")); result = null; break;
                case "DomainMetadata": Metadata(GetDomain(p), result); break;
                case "Select": Select(p, result); break;
                case "PutAttributes": Put(GetDomain(p), Required(p, "ItemName"), p, ""); result = null; break;
                case "DeleteAttributes": Delete(GetDomain(p), Required(p, "ItemName"), p, ""); result = null; break;
                case "BatchPutAttributes":
                case "BatchDeleteAttributes":
                    var domain = GetDomain(p);
                    var n = 0;
                    for (int i = 1; p["Item." + i + ".ItemName"] != null; i++) n = i;
                    if (n > MaxBatchItems)
                        throw new SimpleDBException("NumberSubmittedItemsExceeded", "Too many items in a single call. Up to 25 items per call allowed.");
                    if (n == 0)
                        throw new SimpleDBException("MissingParameter", "The request must contain the parameter ItemName.");
                    for (int i = 1; i <= n; i++)
                    {
                        if (action == "BatchPutAttributes") Put(domain, p["Item." + i + ".ItemName"], p, "Item." + i + ".");
                        else Delete(domain, p["Item." + i + ".ItemName"], p, "Item." + i + ".");
                    }
                    result = null;
                    break;
                default:
                    throw new SimpleDBException("InvalidAction", "The action " + action + " is not valid for this web service.");
            }
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(Ns + (action + "Response"),
                result,
                new XElement(Ns + "ResponseMetadata", new XElement(Ns + "RequestId", requestId), new XElement(Ns + "BoxUsage", "0.0000071759"))));
        }

        private static string Required(NameValueCollection p, string name)
        {
            var value = p[name];
            if (string.IsNullOrEmpty(value))
                throw new SimpleDBException("MissingParameter", "The request must contain the parameter " + name + ".");
            return value;
        }

        private SortedDictionary<string, SdbItem> GetDomain(NameValueCollection p)
        {
            return GetDomain(Required(p, "DomainName"));
        }

        internal SortedDictionary<string, SdbItem> GetDomain(string name)
        {
            SortedDictionary<string, SdbItem> domain;
            if (!m_domains.TryGetValue(name, out domain))
                throw new SimpleDBException("NoSuchDomain", "The specified domain does not exist.");
            return domain;
        }

        private void ListDomains(NameValueCollection p, XElement result)
        {
            int max = p["MaxNumberOfDomains"] != null ? int.Parse(p["MaxNumberOfDomains"], CultureInfo.InvariantCulture) : 100;
            if (max < 1 || max > 100)
                throw new SimpleDBException("InvalidParameterValue", "Value (" + max + ") for parameter MaxNumberOfDomains is invalid.");
            var after = p["NextToken"] != null ? ReadToken(p["NextToken"], "ListDomains") : null;
            var names = m_domains.Keys.Where(x => after == null || string.CompareOrdinal(x, after) > 0).Take(max + 1).ToList();
            foreach (var name in names.Take(max)) result.Add(new XElement(Ns + "DomainName", name));
            if (names.Count > max) result.Add(new XElement(Ns + "NextToken", MakeToken(names[max - 1], "ListDomains")));
        }

        private static void Metadata(SortedDictionary<string, SdbItem> domain, XElement result)
        {
            var names = new HashSet<string>(domain.Values.SelectMany(x => x.Attributes.Keys));
            var values = domain.Values.SelectMany(x => x.Attributes.Values.SelectMany(v => v)).ToList();
            result.Add(new XElement(Ns + "ItemCount", domain.Count),
                new XElement(Ns + "ItemNamesSizeBytes", domain.Keys.Sum(x => (long)Encoding.UTF8.GetByteCount(x))),
                new XElement(Ns + "AttributeNameCount", names.Count),
                new XElement(Ns + "AttributeNamesSizeBytes", names.Sum(x => (long)Encoding.UTF8.GetByteCount(x))),
                new XElement(Ns + "AttributeValueCount", values.Count),
                new XElement(Ns + "AttributeValuesSizeBytes", values.Sum(x => (long)Encoding.UTF8.GetByteCount(x))),
                new XElement(Ns + "Timestamp", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds));
        }

        /// <summary>Attribute.N.Name/Value/Replace under the prefix; Replace drops the old values of that name first.</summary>
        private static void Put(SortedDictionary<string, SdbItem> domain, string itemName, NameValueCollection p, string prefix)
        {
            if (string.IsNullOrEmpty(itemName))
                throw new SimpleDBException("MissingParameter", "The request must contain the parameter ItemName.");
            SdbItem item;
            if (!domain.TryGetValue(itemName, out item)) item = new SdbItem(itemName);
            var replaced = new HashSet<string>();
            var count = 0;
            for (int i = 1; p[prefix + "Attribute." + i + ".Name"] != null; i++)
            {
                var name = p[prefix + "Attribute." + i + ".Name"];
                var value = p[prefix + "Attribute." + i + ".Value"];
                if (value == null)
                    throw new SimpleDBException("MissingParameter", "Attribute.Value missing for Attribute.Name='" + name + "'.");
                if (string.Equals(p[prefix + "Attribute." + i + ".Replace"], "true", StringComparison.OrdinalIgnoreCase) && replaced.Add(name))
                    item.Attributes.Remove(name);
                List<string> values;
                if (!item.Attributes.TryGetValue(name, out values)) item.Attributes[name] = values = new List<string>();
                if (!values.Contains(value)) values.Add(value);
                count++;
            }
            if (count == 0)
                throw new SimpleDBException("MissingParameter", "No attributes for item " + itemName + ".");
            if (item.Attributes.Values.Sum(x => x.Count) > MaxAttributesPerItem)
                throw new SimpleDBException("NumberItemAttributesExceeded", "Too many attributes in this item.", 409);
            domain[itemName] = item;
        }

        /// <summary>No attributes: the whole item; a name alone: all its values; a name and value: that value.</summary>
        private static void Delete(SortedDictionary<string, SdbItem> domain, string itemName, NameValueCollection p, string prefix)
        {
            SdbItem item;
            if (!domain.TryGetValue(itemName ?? "", out item)) return;
            if (p[prefix + "Attribute.1.Name"] == null)
            {
                domain.Remove(itemName);
                return;
            }
            for (int i = 1; p[prefix + "Attribute." + i + ".Name"] != null; i++)
            {
                var name = p[prefix + "Attribute." + i + ".Name"];
                var value = p[prefix + "Attribute." + i + ".Value"];
                List<string> values;
                if (!item.Attributes.TryGetValue(name, out values)) continue;
                if (value == null) values.Clear(); else values.Remove(value);
                if (values.Count == 0) item.Attributes.Remove(name);
            }
            if (item.Attributes.Count == 0) domain.Remove(itemName);
        }

        private void Select(NameValueCollection p, XElement result)
        {
            var expression = Required(p, "SelectExpression");
            var query = SelectParser.Parse(expression);
            var domain = GetDomain(query.Domain);
            var matches = domain.Values.Where(x => query.Where == null || query.Where(x)).ToList();
            if (query.OrderBy != null)
            {
                Func<SdbItem, string> key = x => query.OrderBy == "itemName()" ? x.Name : x.Values(query.OrderBy).OrderBy(v => v, StringComparer.Ordinal).FirstOrDefault();
                matches = matches.Where(x => key(x) != null).ToList();
                matches = (query.Descending ? matches.OrderByDescending(key, StringComparer.Ordinal) : matches.OrderBy(key, StringComparer.Ordinal)).ToList();
            }
            if (query.Count)
            {
                var total = matches.Count;
                result.Add(new XElement(Ns + "Item", new XElement(Ns + "Name", "Domain"),
                    new XElement(Ns + "Attribute", new XElement(Ns + "Name", "Count"), new XElement(Ns + "Value", total))));
                return;
            }
            if (query.Output != null)
            {
                // items that hold none of the asked attributes are left out
                matches = matches.Where(x => query.Output.Any(a => a == "itemName()" || x.Attributes.ContainsKey(a))).ToList();
            }
            // Without order by, items run in name order and the token names the last item sent, so paging
            // stays right while items are deleted between pages; with order by it holds the offset.
            int start = 0;
            if (p["NextToken"] != null)
            {
                var position = ReadToken(p["NextToken"], expression);
                start = query.OrderBy != null ? int.Parse(position, CultureInfo.InvariantCulture) : matches.TakeWhile(x => string.CompareOrdinal(x.Name, position) <= 0).Count();
            }
            int limit = query.Limit ?? 100;
            var page = matches.Skip(start).Take(limit).ToList();
            foreach (var item in page)
            {
                var element = new XElement(Ns + "Item", new XElement(Ns + "Name", item.Name));
                foreach (var a in item.Attributes.Where(a => query.Output == null || query.Output.Contains(a.Key)))
                {
                    foreach (var v in a.Value)
                        element.Add(new XElement(Ns + "Attribute", new XElement(Ns + "Name", a.Key), new XElement(Ns + "Value", v)));
                }
                result.Add(element);
            }
            // limit is the page size: a NextToken leads to the next page
            if (start + limit < matches.Count)
            {
                var position = query.OrderBy != null ? (start + limit).ToString(CultureInfo.InvariantCulture) : page.Last().Name;
                result.Add(new XElement(Ns + "NextToken", MakeToken(position, expression)));
            }
        }

        private static string MakeToken(string position, string scope)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(scope.GetHashCode().ToString(CultureInfo.InvariantCulture) + "|" + position));
        }

        private static string ReadToken(string token, string scope)
        {
            try
            {
                var text = Encoding.UTF8.GetString(Convert.FromBase64String(token));
                var i = text.IndexOf('|');
                if (i > 0 && text.Substring(0, i) == scope.GetHashCode().ToString(CultureInfo.InvariantCulture))
                    return text.Substring(i + 1);
            }
            catch (FormatException)
            {
            }
            throw new SimpleDBException("InvalidNextToken", "The specified next token is not valid.");
        }
    }
}
