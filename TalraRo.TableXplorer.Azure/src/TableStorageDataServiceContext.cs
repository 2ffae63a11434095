/*
 * Adapts the WCF Data Services client to table storage. Every request is signed with the account's
 * shared key, and AtomPub payloads are translated to and from the property bag of TableEntity, so
 * tables with arbitrary columns can be read and written without fixed CLR types. Queries and saves
 * run inside the RetryPolicy delegate, where client errors become TransientException,
 * StorageServerException or the original exception. Paged reads pass continuation tokens in and
 * out through ref parameters, which are filled from the response headers. Entities are not
 * tracked, so updates and deletes attach the entity with a wildcard ETag before queuing the
 * change; nothing is sent until a commit or SaveChangesWithRetries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Services.Client;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    public class TableStorageDataServiceContext : DataServiceContext, ITableDataContext
    {
        private Common.IStorageAccountInfo _AccountInfo;

        /// <summary>
        /// GetServiceBaseUri is static so that the null check runs before the base constructor
        /// needs the URI.
        /// </summary>
        public TableStorageDataServiceContext(Common.IStorageAccountInfo accountInfo) : base(GetServiceBaseUri(accountInfo))
        {
            _AccountInfo = accountInfo;
            // Server columns with no matching CLR property are ignored here;
            // DataContextReadingEntity copies them into TableEntity.Properties instead.
            IgnoreMissingProperties = true;

            RetryPolicy = TableStorage.DefaultLinearRetryPolicy;

            // Results are not tracked, so repeated queries return new objects, and updates or
            // deletes must attach the entity first.
            MergeOption = MergeOption.NoTracking;

            // Maps the type name in the payload to a CLR type. A name ending in "Entity" or equal
            // to "Table" resolves to TableStorageTable; any other, such as "acct.Customers",
            // resolves to TableEntity.
            ResolveType =
                type =>
                !type.EndsWith("Entity", StringComparison.Ordinal) && !type.Equals("Table", StringComparison.Ordinal)
                    ? typeof (TableEntity)
                    : typeof (TableStorageTable);

            // The handlers are attached once per context: SendingRequest signs each request, and
            // ReadingEntity and WritingEntity convert properties.
            this.SendingRequest += DataContextSendingRequest;
            this.ReadingEntity += DataContextReadingEntity;
            this.WritingEntity += DataContextWritingEntity;

            var timeout = 0;
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[DefaultTimeoutConfigurationString]))
            {
                if (Int32.TryParse(ConfigurationManager.AppSettings[DefaultTimeoutConfigurationString],
                                   NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out timeout))
                {
                    // The setting is in seconds and Timeout takes seconds too, e.g. 30 stays
                    // 30. A missing or non-numeric value leaves the default timeout.
                    Timeout = timeout;
                }
            }
        }

        public static readonly string DefaultTimeoutConfigurationString = "defaultTimeout";

        /// <summary>
        /// Receives each unit of work as an Action and must not be null, since every query and save
        /// calls it. The actions below throw TransientException for failures the storage helper
        /// deems transient, which lets the policy tell those failures apart from others.
        /// </summary>
        public RetryPolicy RetryPolicy { get; set; }

        private static Uri GetServiceBaseUri(Common.IStorageAccountInfo accountInfo)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException("accountInfo");
            }

            return accountInfo.ServiceBaseUri;
        }

        /// <summary>
        /// Appends one element per TableEntity property to the first m:properties element of the
        /// outgoing payload. Entities of other types, and payloads with no such element, are left
        /// untouched.
        /// </summary>
        private void DataContextWritingEntity(object sender, ReadingWritingEntityEventArgs e)
        {
            var properties = e.Data.Descendants(XName.Get("properties", Constants.DataWebMetadataNamespace)).FirstOrDefault();
            if (properties != null)
            {
                if (e.Entity is TableEntity)
                {
                    foreach (var prop in (e.Entity as TableEntity).Properties)
                    {
                        XElement xmlProperty;
                        // A null value is written as an empty element with m:null="true"; it still
                        // gets a type attribute below.
                        if (prop.Value == null)
                        {
                            xmlProperty = new XElement(XName.Get(prop.Name, Constants.DataWebNamespace));
                            xmlProperty.Add(new XAttribute(XName.Get("null", Constants.DataWebMetadataNamespace), "true"));
                        }
                        else
                        {
                            var value = prop.Value;
                            if (prop.Type == EntityPropertyType.DateTime)
                            {
                                // Dates go out in UTC in round-trip form, so a local 10:00 at
                                // UTC+2 is sent as 08:00 with a Z suffix.
                                value = XmlConvert.ToString(Convert.ToDateTime(value).ToUniversalTime(),
                                                            XmlDateTimeSerializationMode.RoundtripKind);
                            }
                            else if (prop.Type == EntityPropertyType.Binary)
                            {
                                // Binary values must be byte arrays, since the cast throws for any
                                // other type; they are encoded as base64 without line breaks.
                                value = Convert.ToBase64String((byte[])value, Base64FormattingOptions.None);
                            }
                            else if (prop.Type == EntityPropertyType.Double)
                            {
                                // XmlConvert gives invariant-culture text, so 1.5 is written as
                                // "1.5" whatever the local decimal separator.
                                value = XmlConvert.ToString((double)value);
                            }
                            xmlProperty = new XElement(XName.Get(prop.Name, Constants.DataWebNamespace), value);
                        }
                        string xmlType;
                        // Must stay in step with the read-side switch in DataContextReadingEntity,
                        // or values will not round-trip. Any unlisted type falls back to
                        // Edm.String.
                        switch (prop.Type)
                        {
                            case EntityPropertyType.Binary:
                                xmlType = "Edm.Binary";
                                break;
                            case EntityPropertyType.Boolean:
                                xmlType = "Edm.Boolean";
                                break;
                            case EntityPropertyType.DateTime:
                                xmlType = "Edm.DateTime";
                                break;
                            case EntityPropertyType.Double:
                                xmlType = "Edm.Double";
                                break;
                            case EntityPropertyType.Guid:
                                xmlType = "Edm.Guid";
                                break;
                            case EntityPropertyType.Int32:
                                xmlType = "Edm.Int32";
                                break;
                            case EntityPropertyType.Int64:
                                xmlType = "Edm.Int64";
                                break;
                            default:
                                xmlType = "Edm.String";
                                break;
                        }
                        xmlProperty.Add(new XAttribute(XName.Get("type", Constants.DataWebMetadataNamespace), xmlType));
                        properties.Add(xmlProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds TableEntity.Properties from the incoming payload. Every data-namespace child of
        /// the first m:properties element becomes a property, except PartitionKey, RowKey and
        /// Timestamp, which are kept out of the bag.
        /// </summary>
        private void DataContextReadingEntity(object sender, ReadingWritingEntityEventArgs e)
        {
            var properties = e.Data.Descendants(XName.Get("properties", Constants.DataWebMetadataNamespace)).FirstOrDefault();

            if (properties != null)
            {
                if (e.Entity is TableEntity)
                {
                    var instance = (TableEntity)e.Entity;
                    // Cleared first so that an entity object read into again does not keep
                    // properties from an earlier payload.
                    instance.Properties.Clear();
                    var xmlNull = XName.Get("null", Constants.DataWebMetadataNamespace);
                    var xmlType = XName.Get("type", Constants.DataWebMetadataNamespace);
                    foreach (var child in properties.Elements().Where(n => n.Name.NamespaceName == Constants.DataWebNamespace).Where(n => n.Name.LocalName != "PartitionKey" && n.Name.LocalName != "RowKey" && n.Name.LocalName != "Timestamp"))
                    {
                        var value = child.Value;
                        // A property is null only when m:null is present and equals "true"
                        // ignoring case. Null properties keep their name and type and are added
                        // with no value.
                        var isNull = child.Attributes(xmlNull).Any() &&
                                     string.Compare("true", child.Attribute(xmlNull).Value, StringComparison.OrdinalIgnoreCase) == 0;
                        // An element without m:type is treated as a string. An unlisted type such
                        // as Edm.Decimal also becomes String in the switch below.
                        var xtype = child.Attributes(xmlType).Any() ? child.Attribute(xmlType).Value : "Edm.String";
                        EntityPropertyType type;
                        switch (xtype)
                        {
                            case "Edm.Binary":
                                type = EntityPropertyType.Binary;
                                break;
                            case "Edm.Boolean":
                                type = EntityPropertyType.Boolean;
                                break;
                            case "Edm.DateTime":
                                type = EntityPropertyType.DateTime;
                                break;
                            case "Edm.Double":
                                type = EntityPropertyType.Double;
                                break;
                            case "Edm.Guid":
                                type = EntityPropertyType.Guid;
                                break;
                            case "Edm.Int32":
                                type = EntityPropertyType.Int32;
                                break;
                            case "Edm.Int64":
                                type = EntityPropertyType.Int64;
                                break;
                            default:
                                type = EntityPropertyType.String;
                                break;
                        }
                        TableEntityProperty property = new TableEntityProperty()
                        {
                            Type = type,
                            Name = child.Name.LocalName
                        };
                        if (!isNull)
                        {
                            try
                            {
                                switch (type)
                                {
                                    case EntityPropertyType.Binary:
                                        property.Value = Convert.FromBase64String(value);
                                        break;
                                    case EntityPropertyType.Boolean:
                                        property.Value = Convert.ToBoolean(value);
                                        break;
                                    case EntityPropertyType.DateTime:
                                        // Round-trip parsing keeps the kind given in the text, so
                                        // a value ending in Z comes back as a UTC DateTime.
                                        property.Value = XmlConvert.ToDateTime(value,
                                                                               XmlDateTimeSerializationMode.RoundtripKind);
                                        break;
                                    case EntityPropertyType.Double:
                                        property.Value = XmlConvert.ToDouble(value);
                                        break;
                                    case EntityPropertyType.Guid:
                                        property.Value = new Guid(value);
                                        break;
                                    case EntityPropertyType.Int32:
                                        // Invariant culture makes "1234" parse the same on any
                                        // machine. A value outside the Int32 range throws
                                        // OverflowException, which is handled below.
                                        property.Value = Int32.Parse(value, NumberStyles.Integer,
                                                                     NumberFormatInfo.InvariantInfo);
                                        break;
                                    case EntityPropertyType.Int64:
                                        property.Value = Int64.Parse(value, NumberStyles.Integer,
                                                                     NumberFormatInfo.InvariantInfo);
                                        break;
                                    default:
                                        property.Value = value;
                                        break;
                                }
                            }
                            catch (Exception exc)
                            {
                                // A value that fails to parse, such as "abc" for Edm.Int32, is
                                // swallowed, and the property is still added with its name and
                                // type but no value. Only these fatal runtime exceptions
                                // propagate.
                                if (exc is ThreadAbortException || exc is StackOverflowException ||
                                    exc is OutOfMemoryException || exc is ExecutionEngineException ||
                                    exc is AccessViolationException)
                                {
                                    throw;
                                }
                            }
                        }
                        instance.Properties.Add(property);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches up to 1000 entities matching the filter; the continuation tokens work as in the
        /// five-argument overload.
        /// </summary>
        public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, ref string nextPartitionKey, ref string nextRowKey)
        {
            return GetEntities<TElement>(entitySetName, filter, 1000, ref nextPartitionKey, ref nextRowKey);
        }

        /// <summary>
        /// Unfiltered read with a page size chosen by the caller.
        /// </summary>
        public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, int maxcount, ref string nextPartitionKey, ref string nextRowKey)
        {
            return GetEntities<TElement>(entitySetName, null, maxcount, ref nextPartitionKey, ref nextRowKey);
        }

        /// <summary>
        /// Unfiltered read of up to 1000 entities.
        /// </summary>
        public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, ref string nextPartitionKey, ref string nextRowKey)
        {
            return GetEntities<TElement>(entitySetName, null, 1000, ref nextPartitionKey, ref nextRowKey);
        }

        /// <summary>
        /// Runs one page of a query. Pass null or empty tokens for the first page. On return, the
        /// ref parameters hold the next page's tokens, so a caller pages by feeding both back until
        /// they come back null.
        /// </summary>
        public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, int maxcount, ref string nextPartitionKey, ref string nextRowKey)
        {
            IEnumerable<TElement> data = null;
            var query = CreateQuery<TElement>(entitySetName);

            if (!string.IsNullOrEmpty(filter))
            {
                query = query.AddQueryOption("$filter", filter);
            }
            // Tokens from the previous page are sent as the query options NextPartitionKey and
            // NextRowKey.
            if (!string.IsNullOrEmpty(nextPartitionKey))
            {
                query = query.AddQueryOption("NextPartitionKey", nextPartitionKey);
            }
            if (!string.IsNullOrEmpty(nextRowKey))
            {
                query = query.AddQueryOption("NextRowKey", nextRowKey);
            }
            // Take adds a $top limit. A maxcount of zero or less sends no limit, leaving the page
            // size to the service.
            if (maxcount > 0)
            {
                query = (DataServiceQuery<TElement>)query.Take(maxcount);
            }

            // The query is built once, outside the delegate, so each attempt the policy makes
            // re-executes the same request.
            RetryPolicy(() =>
            {
                try
                {
                    data = query.Execute();
                }
                catch (InvalidOperationException exc)
                {
                    // Transient failures become TransientException. Failures with parsed server
                    // error details become StorageServerException, carrying the error code,
                    // message and status. Anything else is rethrown unchanged.
                    if (StorageHelper.IsTransientFailure(exc))
                    {
                        throw new TransientException(exc);
                    }
                    HttpStatusCode statusCode;
                    StorageExtendedErrorInformation errorInfo;
                    if (StorageHelper.TryGetErrorDetails(exc, out statusCode, out errorInfo))
                    {
                        if (errorInfo != null)
                        {
                            throw new StorageServerException(errorInfo.ErrorCode, errorInfo.ErrorMessage, statusCode, errorInfo, null);
                        }
                    }
                    throw;
                }
            });

            // Execute returns a QueryOperationResponse, whose headers carry the continuation
            // tokens. A missing header sets the matching ref parameter to null, which marks the
            // last page.
            var response = data as QueryOperationResponse;
            response.Headers.TryGetValue("x-ms-continuation-NextPartitionKey", out nextPartitionKey);
            response.Headers.TryGetValue("x-ms-continuation-NextRowKey", out nextRowKey);

            return data;
        }

        /// <summary>
        /// Executes a ready-made URI. The incoming token values are never read, only overwritten
        /// with the response's tokens, so any continuation must already be in the URI.
        /// </summary>
        public IEnumerable<TElement> ExecuteRaw<TElement>(Uri uri, ref string nextPartitionKey, ref string nextRowKey)
        {
            IEnumerable<TElement> data = null;

            // Errors are mapped exactly as in GetEntities.
            RetryPolicy(() =>
            {
                try
                {
                    data = this.Execute<TElement>(uri);
                }
                catch (InvalidOperationException exc)
                {
                    if (StorageHelper.IsTransientFailure(exc))
                    {
                        throw new TransientException(exc);
                    }
                    HttpStatusCode statusCode;
                    StorageExtendedErrorInformation errorInfo;
                    if (StorageHelper.TryGetErrorDetails(exc, out statusCode, out errorInfo))
                    {
                        if (errorInfo != null)
                        {
                            throw new StorageServerException(errorInfo.ErrorCode, errorInfo.ErrorMessage, statusCode, errorInfo, null);
                        }
                    }
                    throw;
                }
            });

            var response = data as QueryOperationResponse;
            response.Headers.TryGetValue("x-ms-continuation-NextPartitionKey", out nextPartitionKey);
            response.Headers.TryGetValue("x-ms-continuation-NextRowKey", out nextRowKey);

            return data;
        }

        /// <summary>
        /// Sends all queued changes with default options and discards the response.
        /// </summary>
        public void CommitChangesWithRetries()
        {
            SaveChangesWithRetries(TableDataContextSaveOptions.None);
        }

        public void CommitChangesWithRetries(TableDataContextSaveOptions options)
        {
            SaveChangesWithRetries(options);
        }

        /// <summary>
        /// The enum cast keeps the numeric value, so each TableDataContextSaveOptions member must
        /// have the same value as the SaveChangesOptions member it stands for.
        /// </summary>
        public DataServiceResponse SaveChangesWithRetries(TableDataContextSaveOptions options)
        {
            DataServiceResponse response = null;

            // Errors are mapped as in GetEntities; a successful attempt's response is returned.
            RetryPolicy(() =>
                {
                    try
                    {
                        response = this.SaveChanges((SaveChangesOptions)options);
                    }
                    catch (InvalidOperationException exc)
                    {
                        if (StorageHelper.IsTransientFailure(exc))
                        {
                            throw new TransientException(exc);
                        }
                        HttpStatusCode statusCode;
                        StorageExtendedErrorInformation errorInfo;
                        if (StorageHelper.TryGetErrorDetails(exc, out statusCode, out errorInfo))
                        {
                            if (errorInfo != null)
                            {
                                throw new StorageServerException(errorInfo.ErrorCode, errorInfo.ErrorMessage, statusCode,
                                                                 errorInfo, null);
                            }
                        }
                        throw;
                    }
                });

            return response;
        }

        /// <summary>
        /// Runs before each HTTP request the context sends, including the requests of each retried
        /// attempt.
        /// </summary>
        private void DataContextSendingRequest(object sender, SendingRequestEventArgs e)
        {
            var request = e.Request as HttpWebRequest;
            request.KeepAlive = true;
            // The identity encoding asks the server not to compress the response body.
            request.Headers.Add("Accept-Encoding", "identity");
            
            // A new signer is built for each request from the account name and the decoded key.
            // The key must be base64, which TableStorageAccountInfo enforces in its setter.
            var sharedKeyCredentials = new RequestSigner(_AccountInfo.AccountName, Convert.FromBase64String(_AccountInfo.AccountKey));
            sharedKeyCredentials.SignRequest(request, new TableRequestPath(_AccountInfo.AccountName, _AccountInfo.AccountName));
        }

        #region ITableDataContext Members

        /// <summary>
        /// Only queues an insert; nothing is sent until a commit.
        /// </summary>
        public void CreateEntity(string entitySetName, ITableEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            AddObject(entitySetName, entity);
        }

        public void DeleteEntity(string entitySetName, ITableEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            // The wildcard ETag matches any stored version, so the delete is unconditional.
            // Attaching is required because query results are not tracked, and attaching an entity
            // the context already tracks throws.
            AttachTo(entitySetName, entity, "*");
            DeleteObject(entity);
        }

        public void UpdateEntity(string entitySetName, ITableEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            AttachTo(entitySetName, entity, "*");
            // Queued as an unconditional update of the attached entity; the save options at commit
            // decide whether it merges or replaces.
            UpdateObject(entity);
        }

        #endregion
    }
}
