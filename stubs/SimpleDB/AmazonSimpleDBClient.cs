// Stand-in for the Amazon SimpleDB client: sends the SimpleDB query API (signature version 2, HmacSHA256) over HTTP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Amazon.Runtime;
using Amazon.SimpleDB.Model;

namespace Amazon.SimpleDB
{
    public class AmazonSimpleDBClient : IDisposable
    {
        private static readonly XNamespace Ns = "http://sdb.amazonaws.com/doc/2009-04-15/";
        private readonly string m_accessKey;
        private readonly string m_secretKey;
        private readonly AmazonSimpleDBConfig m_config;

        public AmazonSimpleDBClient(string awsAccessKeyId, string awsSecretAccessKey, AmazonSimpleDBConfig config)
        {
            m_accessKey = awsAccessKeyId ?? string.Empty;
            m_secretKey = awsSecretAccessKey ?? string.Empty;
            m_config = config ?? new AmazonSimpleDBConfig();
        }

        /// <summary>As the SDK's client: raised before each request is sent (WebServiceRequestEventArgs).</summary>
        public event RequestEventHandler BeforeRequestEvent;

        private class RequestEventArgs : WebServiceRequestEventArgs
        {
            public RequestEventArgs(Uri endpoint, IDictionary<string, string> headers, IDictionary<string, string> parameters)
            {
                ServiceName = "SimpleDB";
                Endpoint = endpoint;
                Headers = headers;
                Parameters = parameters;
            }
        }

        public ListDomainsResponse ListDomains()
        {
            return ListDomains(new ListDomainsRequest());
        }

        public ListDomainsResponse ListDomains(ListDomainsRequest request)
        {
            var p = new Dictionary<string, string>();
            if (request.MaxNumberOfDomains > 0) p["MaxNumberOfDomains"] = request.MaxNumberOfDomains.ToString(CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(request.NextToken)) p["NextToken"] = request.NextToken;
            var result = Invoke("ListDomains", p, new ListDomainsResponse());
            result.Item1.DomainNames.AddRange(result.Item2.Elements(Ns + "DomainName").Select(x => x.Value));
            result.Item1.NextToken = (string)result.Item2.Element(Ns + "NextToken");
            return result.Item1;
        }

        public CreateDomainResponse CreateDomain(CreateDomainRequest request)
        {
            return Invoke("CreateDomain", Domain(request.DomainName), new CreateDomainResponse()).Item1;
        }

        public DeleteDomainResponse DeleteDomain(DeleteDomainRequest request)
        {
            return Invoke("DeleteDomain", Domain(request.DomainName), new DeleteDomainResponse()).Item1;
        }

        public DomainMetadataResponse DomainMetadata(DomainMetadataRequest request)
        {
            var result = Invoke("DomainMetadata", Domain(request.DomainName), new DomainMetadataResponse());
            var r = result.Item1;
            var x = result.Item2;
            r.ItemCount = (int?)x.Element(Ns + "ItemCount") ?? 0;
            r.ItemNamesSizeBytes = (long?)x.Element(Ns + "ItemNamesSizeBytes") ?? 0;
            r.AttributeNameCount = (int?)x.Element(Ns + "AttributeNameCount") ?? 0;
            r.AttributeNamesSizeBytes = (long?)x.Element(Ns + "AttributeNamesSizeBytes") ?? 0;
            r.AttributeValueCount = (int?)x.Element(Ns + "AttributeValueCount") ?? 0;
            r.AttributeValuesSizeBytes = (long?)x.Element(Ns + "AttributeValuesSizeBytes") ?? 0;
            r.Timestamp = (int?)x.Element(Ns + "Timestamp") ?? 0;
            return r;
        }

        public SelectResponse Select(SelectRequest request)
        {
            var p = new Dictionary<string, string> { { "SelectExpression", request.SelectExpression } };
            if (!string.IsNullOrEmpty(request.NextToken)) p["NextToken"] = request.NextToken;
            if (request.ConsistentRead) p["ConsistentRead"] = "true";
            var result = Invoke("Select", p, new SelectResponse());
            foreach (var item in result.Item2.Elements(Ns + "Item"))
            {
                result.Item1.Items.Add(new Item
                {
                    Name = (string)item.Element(Ns + "Name"),
                    Attributes = item.Elements(Ns + "Attribute").Select(a => new Model.Attribute
                    {
                        Name = (string)a.Element(Ns + "Name"),
                        Value = (string)a.Element(Ns + "Value")
                    }).ToList()
                });
            }
            result.Item1.NextToken = (string)result.Item2.Element(Ns + "NextToken");
            return result.Item1;
        }

        public PutAttributesResponse PutAttributes(PutAttributesRequest request)
        {
            var p = Domain(request.DomainName);
            p["ItemName"] = request.ItemName;
            AddAttributes(p, "", request.Attributes);
            return Invoke("PutAttributes", p, new PutAttributesResponse()).Item1;
        }

        public DeleteAttributesResponse DeleteAttributes(DeleteAttributesRequest request)
        {
            var p = Domain(request.DomainName);
            p["ItemName"] = request.ItemName;
            AddAttributes(p, "", request.Attributes);
            return Invoke("DeleteAttributes", p, new DeleteAttributesResponse()).Item1;
        }

        public BatchPutAttributesResponse BatchPutAttributes(BatchPutAttributesRequest request)
        {
            var p = Domain(request.DomainName);
            int i = 0;
            foreach (var item in request.Items)
            {
                p[string.Format("Item.{0}.ItemName", ++i)] = item.Name;
                AddAttributes(p, string.Format("Item.{0}.", i), item.Attributes);
            }
            return Invoke("BatchPutAttributes", p, new BatchPutAttributesResponse()).Item1;
        }

        public BatchDeleteAttributesResponse BatchDeleteAttributes(BatchDeleteAttributesRequest request)
        {
            var p = Domain(request.DomainName);
            int i = 0;
            foreach (var item in request.Items)
            {
                p[string.Format("Item.{0}.ItemName", ++i)] = item.Name;
                AddAttributes(p, string.Format("Item.{0}.", i), item.Attributes);
            }
            return Invoke("BatchDeleteAttributes", p, new BatchDeleteAttributesResponse()).Item1;
        }

        public void Dispose()
        {
        }

        private static Dictionary<string, string> Domain(string domainName)
        {
            return new Dictionary<string, string> { { "DomainName", domainName } };
        }

        private static void AddAttributes(Dictionary<string, string> p, string prefix, IEnumerable<ReplaceableAttribute> attributes)
        {
            int i = 0;
            foreach (var a in attributes ?? Enumerable.Empty<ReplaceableAttribute>())
            {
                i++;
                p[string.Format("{0}Attribute.{1}.Name", prefix, i)] = a.Name;
                p[string.Format("{0}Attribute.{1}.Value", prefix, i)] = a.Value ?? string.Empty;
                if (a.Replace) p[string.Format("{0}Attribute.{1}.Replace", prefix, i)] = "true";
            }
        }

        private static void AddAttributes(Dictionary<string, string> p, string prefix, IEnumerable<Model.Attribute> attributes)
        {
            int i = 0;
            foreach (var a in attributes ?? Enumerable.Empty<Model.Attribute>())
            {
                i++;
                p[string.Format("{0}Attribute.{1}.Name", prefix, i)] = a.Name;
                if (a.Value != null) p[string.Format("{0}Attribute.{1}.Value", prefix, i)] = a.Value;
            }
        }

        /// <summary>
        /// Signs and posts one action; returns the response object and its ...Result element.
        /// </summary>
        private Tuple<T, XElement> Invoke<T>(string action, Dictionary<string, string> parameters, T response)
            where T : AmazonWebServiceResponse
        {
            var url = m_config.ServiceURL ?? "https://sdb.amazonaws.com";
            if (!url.Contains("://")) url = (m_config.UseHttp ? "http://" : "https://") + url;
            var uri = new Uri(url);

            var p = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            p["Action"] = action;
            p["Version"] = "2009-04-15";
            p["AWSAccessKeyId"] = m_accessKey;
            p["Timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
            p["SignatureVersion"] = "2";
            p["SignatureMethod"] = "HmacSHA256";
            var query = string.Join("&", p.Select(x => UrlEncode(x.Key) + "=" + UrlEncode(x.Value ?? string.Empty)));
            var host = uri.IsDefaultPort ? uri.Host.ToLowerInvariant() : uri.Host.ToLowerInvariant() + ":" + uri.Port;
            var path = string.IsNullOrEmpty(uri.AbsolutePath) ? "/" : uri.AbsolutePath;
            var stringToSign = "POST\n" + host + "\n" + path + "\n" + query;
            string signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(m_secretKey)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }
            var body = Encoding.UTF8.GetBytes(query + "&Signature=" + UrlEncode(signature));
            var contentType = "application/x-www-form-urlencoded; charset=utf-8";
            BeforeRequestEvent?.Invoke(this, new RequestEventArgs(uri, new Dictionary<string, string> { { "Content-Type", contentType } }, p));

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = contentType;
                if (m_config.Timeout.HasValue) request.Timeout = (int)m_config.Timeout.Value.TotalMilliseconds;
                request.ContentLength = body.Length;
                using (var s = request.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
                using (var httpResponse = (HttpWebResponse)request.GetResponse())
                using (var stream = httpResponse.GetResponseStream())
                {
                    var doc = XDocument.Load(stream);
                    response.HttpStatusCode = httpResponse.StatusCode;
                    response.ResponseMetadata = new ResponseMetadata
                    {
                        RequestId = (string)doc.Root.Descendants(Ns + "RequestId").FirstOrDefault()
                    };
                    var result = doc.Root.Element(Ns + action + "Result") ?? new XElement(Ns + action + "Result");
                    return Tuple.Create(response, result);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                var httpResponse = (HttpWebResponse)e.Response;
                string code = null, message = e.Message, requestId = null;
                try
                {
                    using (var stream = httpResponse.GetResponseStream())
                    {
                        var doc = XDocument.Load(stream);
                        var error = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "Error");
                        code = (string)error?.Elements().FirstOrDefault(x => x.Name.LocalName == "Code");
                        message = (string)error?.Elements().FirstOrDefault(x => x.Name.LocalName == "Message") ?? message;
                        requestId = (string)doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "RequestID" || x.Name.LocalName == "RequestId");
                    }
                }
                catch (Exception)
                {
                    // not an XML error document: keep the HTTP message
                }
                var type = (int)httpResponse.StatusCode >= 500 ? ErrorType.Receiver : ErrorType.Sender;
                throw new AmazonSimpleDBException(message, e, type, code, requestId, httpResponse.StatusCode);
            }
            catch (WebException e)
            {
                throw new AmazonSimpleDBException(e.Message, e);
            }
        }

        /// <summary>
        /// RFC 3986 encoding as the signature version 2 rules ask: unreserved characters stay, the rest is %XX of UTF-8.
        /// </summary>
        private static string UrlEncode(string value)
        {
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    sb.Append(c);
                else
                    sb.Append('%').Append(((int)b).ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
