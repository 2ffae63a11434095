/*
 * Wraps one storage account's Table service: listing, creating and deleting tables, and reading
 * and writing service properties and table access policies. Listing, creation and deletion go
 * through WCF Data Services contexts, whose failures arrive as InvalidOperationException;
 * TableExceptionPolicy sorts them into AzureServerException, a retryable
 * TableRetryWrapperException or a plain rethrow. Properties and ACL calls instead build raw
 * HttpWebRequests signed with SharedKeyCredentials.SignTableRequest. Each server call except the
 * metrics-table probes in ListTables runs inside the RetryPolicy picked by the constructor, and
 * several operations treat statuses such as 404 as normal outcomes rather than errors.
 */
namespace TalraRo.AzureXplorer.Services.TableService {
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Xml.Schema;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Text.RegularExpressions;

    using Properties;

    /// <summary>
    /// Provides a client for accessing the Windows Azure Table Service.
    /// </summary>
    public class TableStorage {
        /// <summary>
        /// The valid table name regex
        /// </summary>
        private const string ValidTableNameRegex = @"^([a-z]|[A-Z]){1}([a-z]|[A-Z]|\d){2,62}$";
        #region --Properties--
        /// <summary>
        /// Gets the current storage account.
        /// </summary>
        /// <value>The account.</value>
        private TalraRo.AzureXplorer.Common.IStorageAccount Account {
            // Set only by the constructor, which rejects null.
            get;
            set;
        }

        /// <summary>
        /// Picked once by the constructor and shared by every call made through Invoke.
        /// </summary>
        private RetryPolicy RetryPolicy {
            get;
            set;
        }
        #endregion

        #region --Constructors--
        /// <summary>
        /// Initializes a new instance of the <see cref="TableStorage"/> class.
        /// </summary>
        /// <param name="account">The account.</param>
        public TableStorage(TalraRo.AzureXplorer.Common.IStorageAccount account) {
            if (account == null) {
                throw new ArgumentNullException("account");
            }
            this.Account = account;

            // Only a count of exactly zero selects NoRetry; any other value, e.g. 5, is passed on
            // to TableRetryPolicies.RetryN.
            this.RetryPolicy = account.Retries == 0 ?
                new RetryPolicy(TableRetryPolicies.NoRetry) : TableRetryPolicies.RetryN(account.Retries);
        }
        #endregion


        /// <summary>
        /// Gets the credentials for this account
        /// </summary>
        /// <value>The credentials.</value>
        private SharedKeyLiteCredentials Credentials {
            get {
                // Builds a new Shared Key Lite signer on each access from the account name and the
                // base64-decoded key; an invalid key throws FormatException here.
                return new SharedKeyLiteCredentials(this.Account.AccountName, Convert.FromBase64String(this.Account.AccountKey));
            }
        }

        /// <summary>
        /// Makes the request URI.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>Request URI</returns>
        private Uri MakeRequestUri(string tableName) {
            return UriHelper.ConstructTableUri(this.Account, tableName);
        }

        /// <summary>
        /// Determines whether the specified table name is valid.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>
        ///   <c>true</c> if the specified table name is valid; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidTableName(string tableName) {
            // The pattern requires a letter followed by 2 to 62 letters or digits, so a valid name
            // is 3 to 63 characters long. "Orders2024" passes, "2Orders" fails on its first
            // character, and "ab" is too short. A null name makes IsMatch throw
            // ArgumentNullException, and a new Regex is built on every call.
            var regEx = new Regex(ValidTableNameRegex);
            return regEx.IsMatch(tableName);
        }

        /// <summary>
        /// Lists the tables from a given set
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>enumerable collection</returns>
        private IEnumerable<TableStorageTable> ListTableImpl(DataServiceQuery<TableStorageTable> query) {
            IEnumerable<TableStorageTable> ret = null;
            // Execute returns the first page of results. That result is also a
            // QueryOperationResponse, which ListTables reads for the continuation header.
            this.RetryPolicy.Invoke(() => {
                try {
                    ret = query.Execute();
                }
                catch (InvalidOperationException ioe) {
                    HttpStatusCode status;
                    ExtendedErrorInformation extendedInfo;
                    // A failure that the policy can decode and that carries extended error details
                    // becomes an AzureServerException holding the service's own error code and
                    // message.
                    if (TableExceptionPolicy.EvaluateException(ioe, out status, out extendedInfo)) {
                        if (extendedInfo != null) {
                            throw new AzureServerException(extendedInfo.ErrorCode, extendedInfo.ErrorMessage, status, ioe.InnerException);
                        }
                    }
                    // Other failures are wrapped in TableRetryWrapperException if the policy
                    // judges them retryable; the rest are rethrown unchanged.
                    if (TableExceptionPolicy.CanBeRetried(ioe)) {
                        throw new TableRetryWrapperException(ioe);
                    }
                    throw;
                }
            });
            return ret;
        }

        /// <summary>
        /// Sets the service properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public void SetProperties(StorageServiceProperties properties) {
            if (properties == null) {
                throw new ArgumentNullException("properties");
            }


            this.RetryPolicy.Invoke(() => {
                Stream content;
                // As in the blob client, Content-Length is set before signing, and the body is
                // written before GetResponse completes the request.
                var request = StorageRequest.SetProperties(UriHelper.ConstructTableUri(this.Account), properties, out content);
                request.ContentLength = content.Length;

                // Properties requests are signed with full Shared Key via SignTableRequest, not
                // with the Shared Key Lite signer from the Credentials property.
                var credentials = new SharedKeyCredentials(this.Account.AccountName, Convert.FromBase64String(this.Account.AccountKey));
                credentials.SignTableRequest(request);

                using (var stream = request.GetRequestStream()) {
                    content.CopyTo(stream);
                }

                try {
                    using (var response = (HttpWebResponse)request.GetResponse()) {
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted) {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (IOException iex) {
                    // A dropped connection becomes TransportError with status 0, because no HTTP
                    // status was received.
                    throw new AzureServerException(AzureErrorCode.TransportError,
                                                               Resources.Error_ConnectionLost,
                                                               (HttpStatusCode)0,
                                                               null,
                                                               iex);
                }
                catch (TimeoutException tex) {
                    // A client-side timeout becomes ServiceTimeout with 408 Request Timeout.
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout,
                                                               Resources.Error_Timeout,
                                                               HttpStatusCode.RequestTimeout,
                                                               null,
                                                               tex);
                }
                catch (WebException ex) {
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
        }

        /// <summary>
        /// Gets the service properties.
        /// </summary>
        /// <returns></returns>
        public StorageServiceProperties GetProperties() {
            // Assigned by the delegate only on a 200 response; every other status throws.
            StorageServiceProperties result = null;
            this.RetryPolicy.Invoke(() => {
                var request = StorageRequest.GetProperties(UriHelper.ConstructTableUri(this.Account));

                var credentials = new SharedKeyCredentials(this.Account.AccountName, Convert.FromBase64String(this.Account.AccountKey));
                credentials.SignTableRequest(request);

                try {
                    using (var response = (HttpWebResponse)request.GetResponse()) {
                        if (response.StatusCode == HttpStatusCode.OK) {
                            result = StorageResponse.GetProperties(response);
                        }
                        else {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (IOException iex) {
                    throw new AzureServerException(AzureErrorCode.TransportError,
                                                               Resources.Error_ConnectionLost,
                                                               (HttpStatusCode)0,
                                                               null,
                                                               iex);
                }
                catch (TimeoutException tex) {
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout,
                                                               Resources.Error_Timeout,
                                                               HttpStatusCode.RequestTimeout,
                                                               null,
                                                               tex);
                }
                catch (WebException ex) {
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
            return result;
        }

        /// <summary>
        /// Lists the tables.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> ListTables() {
            // Holds the continuation token from the last page; it stays null when the service
            // sends none, which ends paging.
            string xNextTableName = null;
            var tables = new List<string>();

            DataServiceQuery<TableStorageTable> query;
            IEnumerable<TableStorageTable> tableStorageTables = null;

            // One context serves the first page and every continuation query built from it.
            var context = new AzureDataServiceContext(this.Account);

            // Problem: if GetEntities results in a web request to REST layer that fails (ie: server error 50x or timeout)
            // the raised exception seems to be an InvalidOperationException. The web info code is within the inner exception,
            // but there's not enough info for carefully figuring out a specific behavior. 
            var baseQuery = context.CreateQuery<TableStorageTable>("Tables").Select(t => t);
            // Select(t => t) keeps the query a DataServiceQuery, which the cast relies on for
            // Execute and AddQueryOption.
            query = baseQuery as DataServiceQuery<TableStorageTable>;

            // Once we call that first GetEntities(), we HAVE to wrap the next call inside a try-catch
            // block to filter errors related to NO CONTENT (204) messages that doesn't means a real error
            // in this case, but we also wanna know if there are other errors.
            try {
                // ListTableImpl has already turned decodable failures with extended details into
                // AzureServerException, so this catch sees only the remaining
                // InvalidOperationExceptions.
                tableStorageTables = this.ListTableImpl(query);
            }
            catch (InvalidOperationException ioe) {
                HttpStatusCode status;
                ExtendedErrorInformation extendedInfo;
                // A 404 on the first page is read as "no tables": the exception is swallowed and
                // tableStorageTables stays null, so paging is skipped and only the metrics probes
                // can add names. Any other decodable status is raised as AzureServerException when
                // details exist, and otherwise rethrown.
                if (TableExceptionPolicy.EvaluateException(ioe, out status, out extendedInfo)) {
                    // 404 is not an error
                    if (status != HttpStatusCode.NotFound) {
                        if (extendedInfo != null) {
                            throw new AzureServerException(extendedInfo.ErrorCode, extendedInfo.ErrorMessage, status, ioe.InnerException);
                        }
                        throw;
                    }
                }
                else
                    throw;
            }

            if (tableStorageTables != null) {
                tables.AddRange(tableStorageTables.Select(x => x.TableName));

                // TryGetValue sets xNextTableName to null when the continuation header is absent,
                // so a single-page listing never enters the loop.
                var response = tableStorageTables as QueryOperationResponse;
                response.Headers.TryGetValue("x-ms-continuation-NextTableName", out xNextTableName);

                while (xNextTableName != null) {
                    // AddQueryOption returns a new query and leaves query unchanged, so each
                    // request carries only the latest token. For example, a page ending with
                    // header value "mytable42" leads to a request with NextTableName=mytable42.
                    var nextQuery = query.AddQueryOption("NextTableName", xNextTableName);
                    try {
                        tableStorageTables = this.ListTableImpl(nextQuery);
                    }
                    catch (InvalidOperationException ioe) {
                        HttpStatusCode status;
                        ExtendedErrorInformation extendedInfo;
                        if (TableExceptionPolicy.EvaluateException(ioe, out status, out extendedInfo)) {
                            // 404 is not an error
                            if (status != HttpStatusCode.NotFound) {
                                if (extendedInfo != null) {
                                    throw new AzureServerException(extendedInfo.ErrorCode, extendedInfo.ErrorMessage, status, ioe.InnerException);
                                }
                                throw;
                            }
                            else {
                                // A 404 while paging stops the loop but keeps the names already
                                // gathered.
                                break;
                            }
                        }
                        else
                            throw;
                    }
                    if (tableStorageTables == null) break;

                    tables.AddRange(tableStorageTables.Select(x => x.TableName));

                    response = tableStorageTables as QueryOperationResponse;
                    response.Headers.TryGetValue("x-ms-continuation-NextTableName", out xNextTableName);
                }
            }

            // Each of the four metrics tables is probed by reading at most one entity, outside the
            // retry policy. Any exception, whatever its cause, leaves that name out; a read that
            // returns without throwing adds the name, even if the table holds no entities.
            var special = new[] { "$MetricsTransactionsBlob", "$MetricsTransactionsTable", "$MetricsTransactionsQueue", "$MetricsCapacityBlob" };
            foreach (var name in special) {
                try {
                    var ctx = new TableStorageDataServiceContext(Account);
                    ctx.GetEntities<TableEntity>(name, null, 1).FirstOrDefault();
                    tables.Add(name);
                }
                catch (Exception) {
                    //yes I know it is a naughty solution, but there is no other documented way to check if logging is enabled
                    //lets ignore any exception happening here
                }
            }

            // Sorted with current-culture, case-insensitive comparison, so "alpha" comes before
            // "Beta".
            return tables.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Deletes the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        public bool DeleteTable(string tableName) {
            // Becomes true only after SaveChanges completes inside the delegate.
            var ret = false;

            this.RetryPolicy.Invoke(() => {
                try {
                    var ctx = new AzureDataServiceContext(this.Account);
                    TableStorageTable entity = new TableStorageTable { TableName = tableName };
                    // AttachTo makes the context track the table as already existing, so
                    // DeleteObject can mark it and SaveChanges can send the delete without reading
                    // the table first.
                    ctx.AttachTo("Tables", entity);
                    ctx.DeleteObject(entity);
                    ctx.SaveChanges();
                    ret = true;
                }
                catch (InvalidOperationException ioe) {
                    HttpStatusCode status;
                    ExtendedErrorInformation extendedInfo;
                    // NoContent and NotFound mean the table is already gone: the delegate returns,
                    // ret stays false, and the caller gets false instead of an exception.
                    if (TableExceptionPolicy.EvaluateException(ioe, out status, out extendedInfo)) {
                        // 404 and 204 are not errors (happens if the table has been already deleted)
                        if (status != HttpStatusCode.NoContent
                            && status != HttpStatusCode.NotFound) {
                            if (extendedInfo != null) {
                                throw new AzureServerException(extendedInfo.ErrorCode, extendedInfo.ErrorMessage, status, ioe.InnerException);
                            }
                        }
                        else {
                            return;
                        }
                    }
                    // Decodable failures without extended details, and failures the policy cannot
                    // decode, get the retry check: retryable ones are wrapped, and the rest are
                    // rethrown.
                    if (TableExceptionPolicy.CanBeRetried(ioe, out status)) {
                        throw new TableRetryWrapperException(ioe);
                    }
                    throw;
                }
            });

            return ret;
        }

        /// <summary>
        /// Creates the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        public bool CreateTable(string tableName) {
            // A name that fails the pattern, e.g. "ab" or "2Orders", is rejected with
            // ArgumentException before any request is sent.
            if (!IsValidTableName(tableName)) {
                throw new ArgumentException(Resources.Error_InvalidTableName);
            }

            bool created = false;
            this.RetryPolicy.Invoke(() => {
                try {
                    AzureDataServiceContext context = new AzureDataServiceContext(this.Account);
                    context.AddObject("Tables", new TableStorageTable { TableName = tableName });
                    context.SaveChanges();
                    created = true;
                }
                catch (InvalidOperationException ioe) {
                    HttpStatusCode status;
                    ExtendedErrorInformation extendedInfo;

                    if (TableExceptionPolicy.EvaluateException(ioe, out status, out extendedInfo)) {
                        // Only a Conflict with extended details, which the service sends when the
                        // table already exists, becomes an AzureServerException; other decodable
                        // failures fall through to the retry check.
                        if (status == HttpStatusCode.Conflict) {
                            if (extendedInfo != null) {
                                throw new AzureServerException(extendedInfo.ErrorCode, extendedInfo.ErrorMessage, status, ioe.InnerException);
                            }
                        }
                    }
                    if (TableExceptionPolicy.CanBeRetried(ioe, out status)) {
                        // exception wrapper management
                        throw new TableRetryWrapperException(ioe);
                    }
                    throw;
                }
            });
            // True only when SaveChanges completed; a failure leaves the method by an exception
            // rather than by returning false.
            return created;
        }

        /// <summary>
        /// Retrieves the access policy settings defined at table scope
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>Access policy settings</returns>
        public TablePermissions GetAcl(string tableName) {
            TablePermissions permissions = null;
            // Builds and signs a fresh request on each attempt; permissions is set only by a 200
            // response, and any other status throws through ExceptionHelper.
            this.RetryPolicy.Invoke(delegate() {
                var request = TableRequest.GetAcl(this.MakeRequestUri(tableName));
                var c = new SharedKeyCredentials(this.Account.AccountName, Convert.FromBase64String(this.Account.AccountKey));
                c.SignTableRequest(request);

                RequestHelper.SendRequest(request, (response) => {
                    if (response.StatusCode == HttpStatusCode.OK) {
                        permissions = TableResponse.GetAcl(response);
                    }
                    else {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
            return permissions;
        }

        /// <summary>
        /// Sets access policy at the table scope
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="permissions">The permissions.</param>
        public void SetAcl(string tableName, TablePermissions permissions) {
            if (permissions == null) {
                throw new ArgumentNullException("permissions");
            }

            this.RetryPolicy.Invoke(() => {
                Stream content;
                var request = TableRequest.SetAcl(this.MakeRequestUri(tableName), permissions, out content);

                // TableRequest.SetAcl may return no content; in that case no Content-Length is set
                // and no body is written, and the request is still signed and sent.
                if (content != null) {
                    request.ContentLength = content.Length;
                }

                var c = new SharedKeyCredentials(this.Account.AccountName, Convert.FromBase64String(this.Account.AccountKey));
                c.SignTableRequest(request);

                if (content != null) {
                    using (var stream = request.GetRequestStream()) {
                        StreamHelper.CopyStream(content, stream);
                    }
                }

                RequestHelper.SendRequest(request, (response) => {
                    // Both 200 and 204 count as success for setting the ACL.
                    if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent) {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
        }
    }
}
