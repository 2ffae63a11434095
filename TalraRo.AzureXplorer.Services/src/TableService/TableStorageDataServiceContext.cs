/*
 * Extends the signed table context with untyped entity serialization, continuation-aware queries
 * and retried saves. The WritingEntity and ReadingEntity handlers translate each TableEntity's
 * property list to and from Atom m:properties elements with Edm type attributes, so entities of
 * any schema round-trip. The GetEntities overloads all lead to one query builder, then to a method
 * that adds continuation tokens, runs the query under the retry policy and returns the next tokens
 * through ref parameters. CreateEntity, DeleteEntity and UpdateEntity only stage changes; the
 * changes are sent when a save method runs.
 */
using System;
using System.Collections.Generic;
using System.Data.Services;
using System.Data.Services.Client;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.TableService
{
	public class TableStorageDataServiceContext : AzureDataServiceContext
	{
		private readonly RetryPolicy _RetryPolicy;

		public TableStorageDataServiceContext(IStorageAccount acc) : base(acc)
		{
			if (acc == null)
			{
				throw new ArgumentNullException("acc");
			}

			// Zero retries means a single attempt with NoRetry; any other count, such as 3, is
			// passed to RetryPolicies.RetryN. The resulting policy is shared by queries and saves.
			_RetryPolicy = acc.Retries == 0 ? new RetryPolicy(RetryPolicies.NoRetry) : RetryPolicies.RetryN(acc.Retries);

			ReadingEntity += DataContextReadingEntity;
			WritingEntity += DataContextWritingEntity;
		}

		/// <summary>
		/// Appends one typed element per property to the entry's m:properties. It does nothing when
		/// that element is absent or the entity is not a TableEntity.
		/// </summary>
		private void DataContextWritingEntity(object sender, ReadingWritingEntityEventArgs e)
		{
			var properties = e.Data.Descendants(XName.Get("properties", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")).FirstOrDefault();
			if (properties != null && e.Entity is TableEntity)
			{
				foreach (var property in (e.Entity as TableEntity).Properties)
				{
					XElement xmlProperty;

					// Null values become empty elements flagged m:null="true", so a null is stored
					// rather than an empty string.
					if (property.Value == null)
					{
						xmlProperty = new XElement(XName.Get(property.Name, "http://schemas.microsoft.com/ado/2007/08/dataservices"));
						xmlProperty.Add(new XAttribute(XName.Get("null", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"), "true"));
					}
					else
					{
						var value = property.Value;

						if (property.Type == EntityPropertyType.DateTime)
						{
							// DateTime values are converted to UTC and written in round-trip form;
							// for example, 10:00 local time on a UTC+2 machine is written as 08:00
							// with a Z suffix.
							value = XmlConvert.ToString(Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToUniversalTime(), XmlDateTimeSerializationMode.RoundtripKind);
						}
						else if (property.Type == EntityPropertyType.Binary)
						{
							// The value must already be a byte array for this cast; it is sent as
							// Base64 text.
							value = Convert.ToBase64String((byte[]) value);
						}
						else if (property.Type == EntityPropertyType.Double)
						{
							// XmlConvert gives culture-independent text, including its INF and NaN
							// forms.
							value = XmlConvert.ToString((double) value);
						}

						xmlProperty = new XElement(XName.Get(property.Name, "http://schemas.microsoft.com/ado/2007/08/dataservices"), value);
					}

					string type;

					// Types not listed here, String among them, are tagged Edm.String; the type
					// attribute is added to null elements too.
					switch (property.Type)
					{
						case EntityPropertyType.Binary:
							type = "Edm.Binary";
							break;
						case EntityPropertyType.Boolean:
							type = "Edm.Boolean";
							break;
						case EntityPropertyType.DateTime:
							type = "Edm.DateTime";
							break;
						case EntityPropertyType.Double:
							type = "Edm.Double";
							break;
						case EntityPropertyType.Guid:
							type = "Edm.Guid";
							break;
						case EntityPropertyType.Int32:
							type = "Edm.Int32";
							break;
						case EntityPropertyType.Int64:
							type = "Edm.Int64";
							break;
						default:
							type = "Edm.String";
							break;
					}

					xmlProperty.Add(new XAttribute(XName.Get("type", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"), type));

					properties.Add(xmlProperty);
				}
			}
		}

		/// <summary>
		/// Rebuilds the entity's property list from the received entry, replacing whatever it held
		/// before. PartitionKey, RowKey and Timestamp are left out of the list.
		/// </summary>
		private void DataContextReadingEntity(object sender, ReadingWritingEntityEventArgs e)
		{
			var properties = e.Data.Descendants(XName.Get("properties", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")).FirstOrDefault();
			if (properties != null && e.Entity is TableEntity)
			{
				var table = e.Entity as TableEntity;
				table.Properties.Clear();

				var typeXmlName = XName.Get("type", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");

				// Only elements in the data services namespace count as properties; metadata
				// elements are ignored.
				foreach (var element in
					properties.Elements().
						Where(n => n.Name.NamespaceName == "http://schemas.microsoft.com/ado/2007/08/dataservices").
						Where(n => (n.Name.LocalName != "PartitionKey") && (n.Name.LocalName != "RowKey") && (n.Name.LocalName != "Timestamp")))
				{
					var value = element.Value;

					// A missing m:type attribute means Edm.String, the same default the writer
					// uses.
					var typeString = element.Attributes(typeXmlName).Any() ? element.Attribute(typeXmlName).Value : "Edm.String";

					EntityPropertyType type;

					switch (typeString)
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
							// Type names not listed fall back to String, so their raw text is
							// kept.
							type = EntityPropertyType.String;
							break;
					}

					var property = new TableEntityProperty()
					{
						Type = type,
						Name = element.Name.LocalName,
						Value = GetTypedValue(type, value)
					};

					table.Properties.Add(property);
				}
			}
		}

		/// <summary>
		/// Converts element text to the CLR value for its Edm type. Null gives null for every type;
		/// empty text gives null for non-string types but stays "" for String. If parsing fails,
		/// the raw string comes back instead, so Value may not match Type; for example, Int32 text
		/// "12a" is returned as the string "12a".
		/// </summary>
		private static object GetTypedValue(EntityPropertyType type, string value)
		{
			if (((type == EntityPropertyType.String) && value == null) || ((type != EntityPropertyType.String) && string.IsNullOrEmpty(value)))
			{
				return null;
			}

			try
			{
				switch (type)
				{
					case EntityPropertyType.Binary:
						return Convert.FromBase64String(value);

					case EntityPropertyType.Boolean:
						return Convert.ToBoolean(value, CultureInfo.InvariantCulture);

					case EntityPropertyType.DateTime:
						// RoundtripKind keeps the kind implied by the text; for example, a
						// trailing Z gives a UTC value.
						return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);

					case EntityPropertyType.Double:
						return XmlConvert.ToDouble(value);

					case EntityPropertyType.Guid:
						return new Guid(value);

					case EntityPropertyType.Int32:
						return int.Parse(value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

					case EntityPropertyType.Int64:
						return long.Parse(value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

					default:
						return value;
				}
			}
			catch (Exception ex)
			{
				// These runtime failures are rethrown; any other conversion error falls back to
				// the raw text.
				if (ex is System.Threading.ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException || ex is AccessViolationException)
				{
					throw;
				}

				return value;
			}
		}

		/// <summary>
		/// Reads a single page: the continuation tokens start empty, and the returned ones are
		/// discarded.
		/// </summary>
		public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, int maxcount)
		{
			var partitionKey = (string) null;
			var rowKey = (string) null;
			return GetEntities<TElement>(entitySetName, filter, maxcount, ref partitionKey, ref rowKey);
		}

		/// <summary>
		/// This overload and the next two pass null for no filter and 0 for no limit, and hand the
		/// caller's tokens straight through.
		/// </summary>
		public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, ref string nextPartitionKey, ref string nextRowKey)
		{
			return GetEntities<TElement>(entitySetName, filter, 0, ref nextPartitionKey, ref nextRowKey);
		}

		public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, int maxcount, ref string nextPartitionKey, ref string nextRowKey)
		{
			return GetEntities<TElement>(entitySetName, null, maxcount, ref nextPartitionKey, ref nextRowKey);
		}

		public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, ref string nextPartitionKey, ref string nextRowKey)
		{
			return GetEntities<TElement>(entitySetName, null, 0, ref nextPartitionKey, ref nextRowKey);
		}

		/// <summary>
		/// Fetches one page. Non-empty tokens are sent as NextPartitionKey and NextRowKey to resume
		/// after the previous page. Afterwards, both ref values are overwritten from the
		/// x-ms-continuation headers and become null when a header is absent, which marks the last
		/// page.
		/// </summary>
		public IEnumerable<TElement> GetEntities<TElement>(DataServiceQuery<TElement> query, ref string nextPartitionKey, ref string nextRowKey)
		{
			IEnumerable<TElement> ret = null;

			if (!string.IsNullOrEmpty(nextPartitionKey))
			{
				query = query.AddQueryOption("NextPartitionKey", nextPartitionKey);
			}

			if (!string.IsNullOrEmpty(nextRowKey))
			{
				query = query.AddQueryOption("NextRowKey", nextRowKey);
			}

			_RetryPolicy.Invoke
				(
					() =>
					{
						try
						{
							// Failures that TableExceptionPolicy says can be retried are rethrown
							// wrapped in TableRetryWrapperException for the retry policy. Others
							// that carry extended error details become AzureServerException, and
							// the rest are rethrown unchanged.
							ret = query.Execute();
						}
						catch (InvalidOperationException ex)
						{
							if (TableExceptionPolicy.CanBeRetried(ex))
							{
								throw new TableRetryWrapperException(ex);
							}
							else
							{
								HttpStatusCode statusCode;
								ExtendedErrorInformation extendedInformation;
								if (TableExceptionPolicy.EvaluateException(ex, out statusCode, out extendedInformation))
								{
									if (extendedInformation != null)
									{
										throw new AzureServerException(extendedInformation.ErrorCode, extendedInformation.ErrorMessage, statusCode, extendedInformation, null);
									}
								}

								throw;
							}
						}
					}
				);

			var response = ret as QueryOperationResponse;

			response.Headers.TryGetValue("x-ms-continuation-NextPartitionKey", out nextPartitionKey);
			response.Headers.TryGetValue("x-ms-continuation-NextRowKey", out nextRowKey);

			return ret;
		}

		/// <summary>
		/// Uses the same retry and continuation handling as GetEntities, but executes a URI the
		/// caller built. Incoming tokens are never sent, only overwritten, so any continuation must
		/// already be in the URI.
		/// </summary>
		public IEnumerable<TElement> ExecuteRaw<TElement>(Uri uri, ref string nextPartitionKey, ref string nextRowKey)
		{
			IEnumerable<TElement> ret = null;

			_RetryPolicy.Invoke
				(
					() =>
					{
						try
						{
							ret = Execute<TElement>(uri);
						}
						catch (InvalidOperationException ex)
						{
							if (TableExceptionPolicy.CanBeRetried(ex))
							{
								throw new TableRetryWrapperException(ex);
							}
							else
							{
								HttpStatusCode statusCode;
								ExtendedErrorInformation extendedInformation;
								if (TableExceptionPolicy.EvaluateException(ex, out statusCode, out extendedInformation))
								{
									if (extendedInformation != null)
									{
										throw new AzureServerException(extendedInformation.ErrorCode, extendedInformation.ErrorMessage, statusCode, extendedInformation, null);
									}
								}

								throw;
							}
						}
					}
				);

			var response = ret as QueryOperationResponse;

			response.Headers.TryGetValue("x-ms-continuation-NextPartitionKey", out nextPartitionKey);
			response.Headers.TryGetValue("x-ms-continuation-NextRowKey", out nextRowKey);

			return ret;
		}

		/// <summary>
		/// The filter is passed verbatim as $filter. A positive maxcount becomes a row limit
		/// through Take, and 0 or a negative value means no limit.
		/// </summary>
		public IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, int maxcount, ref string nextPartitionKey, ref string nextRowKey)
		{
			var query = CreateQuery<TElement>(entitySetName);

			if (!string.IsNullOrEmpty(filter))
			{
				query = query.AddQueryOption("$filter", filter);
			}

			if (maxcount > 0)
			{
				// Take returns a plain IQueryable; casting back keeps AddQueryOption available to
				// the method that runs the query.
				query = (DataServiceQuery<TElement>) query.Take(maxcount);
			}

			return GetEntities(query, ref nextPartitionKey, ref nextRowKey);
		}

		public DataServiceResponse SaveChangesWithRetries()
		{
			// ReplaceOnUpdate sends updates as full replacements rather than merges.
			return SaveChangesWithRetries(SaveChangesOptions.ReplaceOnUpdate);
		}

		public DataServiceResponse SaveChangesWithRetriesAndContinue()
		{
			// ContinueOnError keeps sending the remaining changes after one of them fails.
			return SaveChangesWithRetries(SaveChangesOptions.ContinueOnError);
		}

		public DataServiceResponse SaveBatchChangesWithRetries()
		{
			// Batch sends all pending changes in a single batch request.
			return SaveChangesWithRetries(SaveChangesOptions.Batch);
		}

		private DataServiceResponse SaveChangesWithRetries(SaveChangesOptions options)
		{
			DataServiceResponse ret = null;

			_RetryPolicy.Invoke
				(
					() =>
					{
						try
						{
							// SaveChanges is called again on each attempt, and exceptions are
							// sorted the same way as in the query methods.
							ret = SaveChanges(options);
						}
						catch (InvalidOperationException ex)
						{
							if (TableExceptionPolicy.CanBeRetried(ex))
							{
								throw new TableRetryWrapperException(ex);
							}
							else
							{
								HttpStatusCode statusCode;
								ExtendedErrorInformation extendedInformation;
								if (TableExceptionPolicy.EvaluateException(ex, out statusCode, out extendedInformation) && extendedInformation != null)
								{
									throw new AzureServerException(extendedInformation.ErrorCode, extendedInformation.ErrorMessage, statusCode, extendedInformation, null);
								}

								throw;
							}
						}
					}
				);

			return ret;
		}

		#region Table APIs

		public void CreateEntity(string entitySetName, TableEntity entity)
		{
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}

			// This only stages the insert; nothing is sent until a save method runs.
			AddObject(entitySetName, entity);
		}

		public void DeleteEntity(string entitySetName, TableEntity entity)
		{
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}

			// Attaching with ETag "*" makes the delete unconditional, matching whatever version
			// the server holds; the entity must not already be tracked by this context.
			AttachTo(entitySetName, entity, "*");
			DeleteObject(entity);
		}

		public void UpdateEntity(string entitySetName, TableEntity entity)
		{
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}

			AttachTo(entitySetName, entity, "*");
			// This is the same unconditional attach; the update is sent by the next save, as a
			// full replace when SaveChangesWithRetries is used.
			UpdateObject(entity);
		}

		#endregion
	}
}
