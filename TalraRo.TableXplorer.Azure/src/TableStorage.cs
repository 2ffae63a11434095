/*
 * Runs account-wide table operations (listing, existence checks, creation and deletion) against
 * the table service, building a fresh TableStorageDataServiceContext from the stored account info
 * for each request. Every request runs inside a RetryPolicy delegate; the public methods return
 * values by having the delegate set a captured local. Inside the delegate, data-service failures
 * are translated: errors carrying extended error details usually become StorageServerException,
 * transient statuses become TransientException, and anything else is rethrown unchanged. The
 * static constructor builds one default policy from application settings, each instance starts
 * with it, and the RetryPolicy property lets callers replace it per instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Services.Client;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// The account wide table storage class.
    /// </summary>
    public class TableStorage : ITableStorage
    {
        /// <summary>
        /// Built once by the static constructor and assigned to every new instance; changing an
        /// instance's RetryPolicy does not affect this shared value.
        /// </summary>
        internal static readonly RetryPolicy DefaultRetryPolicy;

        static TableStorage()
        {
            // Mapping of the DefaultConnectionRetryCount setting: missing, unparsable, negative or
            // 16 and above gives CreateRetryPolicy(1); exactly 0 gives a policy wrapping
            // RetryHelper.Execute; 1 to 15 is passed through. For example "5" gives
            // CreateRetryPolicy(5) and "20" gives CreateRetryPolicy(1).
            var count = GetConnectionRetryCountSetting("DefaultConnectionRetryCount");
			DefaultRetryPolicy = (count == null || (count.Value < 0 || count.Value >= 16)) ? RetryHelper.CreateRetryPolicy(1) :
				(count == 0) ? new RetryPolicy(RetryHelper.Execute) : RetryHelper.CreateRetryPolicy(count.Value);
        }

        /// <summary>
        /// Kept for the instance's lifetime; each operation builds a new data context from it.
        /// </summary>
        private readonly IStorageAccountInfo _accountInfo;
        private RetryPolicy _retryPolicy;

        /// <summary>
        /// Create a new TableStorage instance.
        /// </summary>
        /// <param name="accountInfo"></param>
        public TableStorage(IStorageAccountInfo accountInfo)
        {
            // Checked here because every operation passes this value into a new data context.
            if (accountInfo == null)
            {
                throw new ArgumentNullException("accountInfo");
            }

            _accountInfo = accountInfo;
            // Each instance starts with the shared default policy; callers may swap it through the
            // property afterwards.
            RetryPolicy = DefaultRetryPolicy;
        }

        /// <summary>
        /// The retry policy associated with server requests.
        /// </summary>
        public RetryPolicy RetryPolicy
        {
            get { return _retryPolicy; }
            set { _retryPolicy = value; }
        }

		/// <summary>
		/// Parses with invariant culture and integer style, so "3" gives 3, while an empty value or
		/// "three" gives null and the static constructor falls back to its default.
		/// </summary>
		private static int? GetConnectionRetryCountSetting(string key)
		{
			var setting = ConfigurationManager.AppSettings[key];
			int value;
			if (!string.IsNullOrEmpty(setting) && int.TryParse(setting, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out value))
			{
				return value;
			}
			return null;
		}

        /// <summary>
        /// The delegate handed to Invoke returns nothing, so the query result travels out through
        /// the captured results variable. Errors with extended details and a status other than 404
        /// become StorageServerException; otherwise a transient failure becomes TransientException,
        /// and everything else, including a 404, is rethrown so callers can decide.
        /// </summary>
        private IEnumerable<TableStorageTable> ExecuteQuery(DataServiceQuery<TableStorageTable> query)
        {
            IEnumerable<TableStorageTable> results = null;
            // The policy is read once into a local, so this call keeps using the policy that was
            // current when it started.
            var executeQueryRetryPolicy = RetryPolicy;

            executeQueryRetryPolicy.Invoke(delegate
                                               {
                                                   try
                                                   {
                                                       results = query.Execute();
                                                   }
                                                   catch (InvalidOperationException e)
                                                   {
                                                       HttpStatusCode statusCode;
                                                       StorageExtendedErrorInformation extendedErrorInfo;

                                                       // 404 is excluded on purpose so that ListTables
                                                       // receives the original exception and can treat it
                                                       // as "no tables".
                                                       if (StorageHelper.TryGetErrorDetails(e, out statusCode, out extendedErrorInfo) &&
                                                                extendedErrorInfo != null && statusCode != HttpStatusCode.NotFound)
                                                       {
                                                           throw new StorageServerException(
                                                               extendedErrorInfo.ErrorCode, 
                                                               extendedErrorInfo.ErrorMessage,
                                                               statusCode,
                                                               e.InnerException);
                                                       }
                                                       else if (StorageHelper.IsTransientFailure(e))
                                                           throw new TransientException(e);
                                                       else
                                                           throw;
                                                   }
                                               });
            return results;
        }

        /// <summary>
        /// Returns a list of all tables.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> ListTables()
        {
            // A null token means there is no further page to request.
            string continuationToken = null;
            var context = new TableStorageDataServiceContext(_accountInfo);
            DataServiceQuery<TableStorageTable> dataServiceQuery;
            var tables = new List<string>();

            IEnumerable<TableStorageTable> results = null;
            // Query over the "Tables" entity set; the first request carries no continuation
            // option.
            var query = (from t in context.CreateQuery<TableStorageTable>("Tables") select t) as
                        DataServiceQuery<TableStorageTable>;
            try
            {
                results = ExecuteQuery(query);
            }
            catch (InvalidOperationException e) 
            {
                HttpStatusCode statusCode;
                StorageExtendedErrorInformation extendedErrorInfo;
                if (StorageHelper.TryGetErrorDetails(e, out statusCode, out extendedErrorInfo))
                {
                    // A 404 leaves results null, which skips paging and goes straight to probing
                    // the fixed names.
                    if (statusCode == HttpStatusCode.NotFound)
                    {
                        // 404. No tables have been created yet.
                    }
                    else if (extendedErrorInfo != null)
                    {
                        throw new StorageServerException(
                            extendedErrorInfo.ErrorCode,
                            extendedErrorInfo.ErrorMessage,
                            statusCode,
                            e.InnerException);
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            if (results != null)
            {
                tables.AddRange(results.Select(t => t.TableName));

                // The enumerable returned by Execute is read as a QueryOperationResponse to reach
                // the response headers; the next-table-name header is present only when more pages
                // remain.
                var response = results as QueryOperationResponse;
                response.Headers.TryGetValue("x-ms-continuation-NextTableName", out continuationToken);
                while (continuationToken != null)
                {
                    // Each pass starts again from the base query, so the request carries only the
                    // newest NextTableName option rather than stacking options from earlier pages.
                    dataServiceQuery = query;
                    dataServiceQuery = dataServiceQuery.AddQueryOption("NextTableName", continuationToken);
                    try
                    {
                        results = this.ExecuteQuery(dataServiceQuery);
                    }
                    catch (InvalidOperationException e)
                    {
                        HttpStatusCode statusCode;
                        StorageExtendedErrorInformation extendedErrorInfo;

                        if (StorageHelper.TryGetErrorDetails(e, out statusCode, out extendedErrorInfo))
                        {
                            // A 404 in the middle of paging ends the loop but keeps the names
                            // already collected.
                            if (statusCode == HttpStatusCode.NotFound)
                            {
                                // 404. No tables have been created yet.
                                break;
                            }
                            else if (extendedErrorInfo != null)
                            {
                                throw new StorageServerException(
                                    extendedErrorInfo.ErrorCode,
                                    extendedErrorInfo.ErrorMessage,
                                    statusCode,
                                    e.InnerException);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // A null page also stops paging, keeping the names gathered so far.
                    if (results == null)
                    {
                        break;
                    }
                    tables.AddRange(results.Select(e => e.TableName));

                    response = results as QueryOperationResponse;
                    response.Headers.TryGetValue("x-ms-continuation-NextTableName", out continuationToken);
                }
            }

            // Each of these four names is probed by reading at most one entity from it; any
            // exception skips the name, and a successful read adds it to the list.
            var localTables = new[] { "BLOBS", "QUEUES", "TABLES", "BLOCKS" };
            foreach (var tableName in localTables)
            {
                try
                {
                    string nextPartitionKey = null;
                    string nextRowKey = null;
                    var tableContext = new TableStorageDataServiceContext(_accountInfo);
                    // FirstOrDefault forces the request to be sent; the entity itself is discarded
                    // because only success or failure matters.
                    tableContext.GetEntities<TableEntity>(tableName, 1, ref nextPartitionKey, ref nextRowKey).FirstOrDefault();
                }
                catch (Exception)
                {
                    continue;
                }
                tables.Add(tableName);
            }

            // Sorted case-insensitively by current culture, so "blobs" and "BLOBS" compare as
            // equal.
            return tables.OrderBy(t => t, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Requires a letter followed by 2 to 62 letters or digits, giving 3 to 63 characters:
        /// "ab1" matches, while "ab", "1abc" and "a_b" do not.
        /// </summary>
        private static bool IsValidTableName(string name)
        {
            var regex = new Regex("^[A-Za-z][A-Za-z0-9]{2,62}$");
            return regex.IsMatch(name);
        }

        /// <summary>
        /// Destroys a table.
        /// </summary>
        /// <param name="tableName">The name of the table to destroy.</param>
        public void DeleteTable(string tableName)
        {
            this.RetryPolicy.Invoke(delegate
                                {
                                    try
                                    {
                                        // The table is deleted by attaching a stub holding only
                                        // its name to "Tables", marking it deleted, and letting
                                        // SaveChanges send the delete request.
                                        var context = new TableStorageDataServiceContext(_accountInfo);
                                        var tableStorageTable = new TableStorageTable
                                                                    {
                                                                        TableName = tableName
                                                                    };
                                        context.AttachTo("Tables", tableStorageTable);
                                        context.DeleteObject(tableStorageTable);
                                        context.SaveChanges();
                                    }
                                    catch (InvalidOperationException e)
                                    {
                                        HttpStatusCode statusCode;
                                        StorageExtendedErrorInformation extendedErrorInfo;

                                        if (StorageHelper.TryGetErrorDetails(e, out statusCode, out extendedErrorInfo))
                                        {
                                            // Returning from the delegate ends the operation
                                            // without an error, so deleting a table that is
                                            // already gone succeeds silently.
                                            if (statusCode == HttpStatusCode.NoContent || statusCode == HttpStatusCode.NotFound)
                                            {
                                                return;
                                            }
                                            if (extendedErrorInfo != null)
                                            {
                                                throw new StorageServerException(
                                                    extendedErrorInfo.ErrorCode,
                                                    extendedErrorInfo.ErrorMessage,
                                                    statusCode,
                                                    e.InnerException);
                                            }
                                        }
                                        // Reached when there are no details, or details without
                                        // extended info; transient statuses become
                                        // TransientException so the policy can react to them.
                                        if (StorageHelper.TryGetTransientStatus(e, out statusCode))
                                            throw new TransientException(e);
                                        else throw;
                                    }
                                });
        }

        /// <summary>
        /// Determines if a table exists.
        /// </summary>
        /// <param name="tableName">The name to check.</param>
        /// <returns></returns>
        public bool TableExists(string tableName)
        {
            // The exception uses the SR text as its parameter name.
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException(SR.TableNameNameInvalid);
            }

            var result = false;
            RetryPolicy.Invoke(delegate
                                   {
                                       try
                                       {
                                           var context = new TableStorageDataServiceContext(_accountInfo);
                                           var query = from t in context.CreateQuery<TableStorageTable>("Tables")
                                                   where (t.TableName == tableName)
                                                   select t;
                                           // Reset on each attempt so that a retried attempt does
                                           // not inherit a value from an earlier one.
                                           result = false;
                                           try
                                           {
                                               (query as DataServiceQuery<TableStorageTable>).Execute();
                                               // Existence is taken from Execute returning without
                                               // an exception; the returned rows are not read.
                                               result = true;
                                           }
                                           catch (DataServiceQueryException e)
                                           {
                                               HttpStatusCode statusCode;
                                               if (StorageHelper.TryGetStatusCode(e, out statusCode) 
                                                   && statusCode == HttpStatusCode.NotFound)
                                               {
                                                   result = false;
                                               }
                                               else
                                               {
                                                   // DataServiceQueryException derives from
                                                   // InvalidOperationException, so the rethrow reaches
                                                   // the outer handler for the transient check.
                                                   throw;
                                               }
                                           }
                                           catch (NullReferenceException e)
                                           {
                                               // DataServiceRequestException is also an
                                               // InvalidOperationException, so this wrapped error
                                               // goes through the same transient check in the outer
                                               // handler.
                                               throw new DataServiceRequestException(SR.GenericClientError, e);
                                           }
                                       }
                                       catch (InvalidOperationException e)
                                       {
                                           HttpStatusCode statusCode;
                                           if (StorageHelper.TryGetTransientStatus(e, out statusCode))
                                               throw new TransientException(e);
                                           else throw;
                                       }
                                   });
            return result;
        }

        /// <summary>
        /// Creates a new table.
        /// </summary>
        /// <param name="tableName">The name of the table to create.</param>
        /// <returns></returns>
        public bool CreateTable(string tableName)
        {
            // Both checks run before any request is sent, so invalid names never reach the service
            // or the retry policy.
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException(SR.TableNameNameInvalid);
            }
            if (!IsValidTableName(tableName))
            {
                throw new ArgumentException(SR.TableNameInvalid);
            }
            var result = false;
            RetryPolicy.Invoke(delegate
                                   {
                                       try
                                       {
                                           var context = new TableStorageDataServiceContext(_accountInfo);
                                           context.AddObject("Tables", new TableStorageTable
                                                                        {
                                                                            TableName = tableName
                                                                        });
                                           context.SaveChanges();
                                           // Set only after SaveChanges returns, so any failure
                                           // path leaves it false and throws instead.
                                           result = true;
                                       }
                                       catch (InvalidOperationException e)
                                       {
                                           HttpStatusCode statusCode;
                                           StorageExtendedErrorInformation extendedErrorInfo;
                                           // Only a 409 Conflict with extended info becomes
                                           // StorageServerException, which is how an already
                                           // existing table surfaces, carrying the server's error
                                           // code and message.
                                           if (StorageHelper.TryGetErrorDetails(e, out statusCode, out extendedErrorInfo) &&
                                               statusCode == HttpStatusCode.Conflict &&
                                               extendedErrorInfo != null)
                                           {
                                               throw new StorageServerException(
                                                   extendedErrorInfo.ErrorCode,
                                                   extendedErrorInfo.ErrorMessage,
                                                   statusCode,
                                                   e.InnerException);
                                           }
                                           else if (StorageHelper.TryGetTransientStatus(e, out statusCode))
                                               throw new TransientException(e);
                                           else throw;
                                       }
                                   });
            // Because failures throw, a normal return from this method means the create request
            // succeeded.
            return result;
        }
    }
}
