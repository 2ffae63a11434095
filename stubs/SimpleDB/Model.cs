// Stand-in for the Amazon SimpleDB request, response and model classes (the members TableXplorer calls).
using System;
using System.Collections.Generic;
using System.Net;
using Amazon.Runtime;

namespace Amazon.SimpleDB
{
    public class AmazonSimpleDBConfig
    {
        public string ServiceURL { get; set; }
        public bool UseHttp { get; set; }
        public TimeSpan? Timeout { get; set; }
    }

    public class AmazonSimpleDBException : AmazonServiceException
    {
        public AmazonSimpleDBException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public AmazonSimpleDBException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode)
        {
        }
    }
}

namespace Amazon.SimpleDB.Model
{
    public class Attribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ReplaceableAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Replace { get; set; }
    }

    public class Item
    {
        public string Name { get; set; }
        public List<Attribute> Attributes { get; set; } = new List<Attribute>();
    }

    public class ReplaceableItem
    {
        public string Name { get; set; }
        public List<ReplaceableAttribute> Attributes { get; set; } = new List<ReplaceableAttribute>();
    }

    public class DeletableItem
    {
        public string Name { get; set; }
        public List<Attribute> Attributes { get; set; } = new List<Attribute>();
    }

    public class ListDomainsRequest
    {
        public int MaxNumberOfDomains { get; set; }
        public string NextToken { get; set; }
    }

    public class CreateDomainRequest
    {
        public string DomainName { get; set; }
    }

    public class DeleteDomainRequest
    {
        public string DomainName { get; set; }
    }

    public class DomainMetadataRequest
    {
        public string DomainName { get; set; }
    }

    public class SelectRequest
    {
        public string SelectExpression { get; set; }
        public string NextToken { get; set; }
        public bool ConsistentRead { get; set; }
    }

    public class PutAttributesRequest
    {
        public string DomainName { get; set; }
        public string ItemName { get; set; }
        public List<ReplaceableAttribute> Attributes { get; set; } = new List<ReplaceableAttribute>();
    }

    public class DeleteAttributesRequest
    {
        public string DomainName { get; set; }
        public string ItemName { get; set; }
        public List<Attribute> Attributes { get; set; } = new List<Attribute>();
    }

    public class BatchPutAttributesRequest
    {
        public string DomainName { get; set; }
        public List<ReplaceableItem> Items { get; set; } = new List<ReplaceableItem>();
    }

    public class BatchDeleteAttributesRequest
    {
        public string DomainName { get; set; }
        public List<DeletableItem> Items { get; set; } = new List<DeletableItem>();
    }

    public class ListDomainsResponse : AmazonWebServiceResponse
    {
        public List<string> DomainNames { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class SelectResponse : AmazonWebServiceResponse
    {
        public List<Item> Items { get; set; } = new List<Item>();
        public string NextToken { get; set; }
    }

    public class DomainMetadataResponse : AmazonWebServiceResponse
    {
        public int ItemCount { get; set; }
        public long ItemNamesSizeBytes { get; set; }
        public int AttributeNameCount { get; set; }
        public long AttributeNamesSizeBytes { get; set; }
        public int AttributeValueCount { get; set; }
        public long AttributeValuesSizeBytes { get; set; }
        public int Timestamp { get; set; }
    }

    public class CreateDomainResponse : AmazonWebServiceResponse { }
    public class DeleteDomainResponse : AmazonWebServiceResponse { }
    public class PutAttributesResponse : AmazonWebServiceResponse { }
    public class DeleteAttributesResponse : AmazonWebServiceResponse { }
    public class BatchPutAttributesResponse : AmazonWebServiceResponse { }
    public class BatchDeleteAttributesResponse : AmazonWebServiceResponse { }
}
