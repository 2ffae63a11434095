/*
 * Holds the constant strings and numbers shared by request builders and response parsers: XML
 * element names and namespaces, HTTP header names and values, authentication scheme names, comp
 * values and blob block sizes. Every member is a compile-time const, so there is no runtime state
 * and no call order to respect. The same text often appears under several names, within one class
 * or across classes. Each copy must be edited separately if a wire name changes. XML element names
 * are case-sensitive, so these strings must match the service's spelling exactly.
 */
using System.Net;
using System.Text;
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Constant strings.
    /// </summary>
    static class TableStorageConstants
    {
        /// <summary>
        /// Name of the Tables key word.
        /// </summary>
        internal const string TablesName = "Tables";

        /// <summary>
        /// Name of the Table key word.
        /// </summary>
        internal const string TableName = "Table";
    }

    /// <summary>
    /// Names of common XML elements used in request/response.
    /// </summary>
    internal static class XmlElementNames
    {
        /// <summary>
        /// This is the schema-instance namespace, which defines attributes such as nil and type
        /// under the usual xsi prefix. It is stored as the full namespace string for
        /// namespace-aware XML calls.
        /// </summary>
        internal const string XmlSchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        // The following constants are for firewall rule responses

        internal const string FirewallRuleSchema = "http://schemas.microsoft.com/sqlazure/2010/12/FirewallRule.xsd";

        // Table Service specific
        internal const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        /// <summary>
        /// The data services namespace and the metadata namespace just above are separate URIs. A
        /// table query must map each prefix to the right one, or property and metadata nodes will
        /// not match.
        /// </summary>
        internal const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        /// <summary>
        /// The table error names are lower-case code and message, while OperationErrorCode and
        /// OperationErrorMessage below use Code and Message. Because XML names are case-sensitive,
        /// the two sets cannot stand in for each other.
        /// </summary>
        internal const string TableErrorCodeElement = "ns:code";
        internal const string TableErrorMessageElement = "ns:message";

        // Azure namespace
        internal const string AzureNamespace = "http://schemas.microsoft.com/windowsazure";
        /// <summary>
        /// XML namespace names are compared as plain strings, so the trailing slash is part of the
        /// name and has to match the response exactly.
        /// </summary>
        internal const string SqlAzureNamespace = "http://schemas.microsoft.com/sqlazure/2010/12/";

        // Other XML elements

        internal const string BlockList = "BlockList";
        /// <summary>
        /// In an XPath query, names without a prefix select elements in no namespace. The ns: and
        /// sqlns: names further down resolve only when the query's namespace manager maps that
        /// prefix.
        /// </summary>
        internal const string Block = "Block";
        internal const string Label = "Label";
        internal const string Force = "Force";
        internal const string RoleToUpgrade = "RoleToUpgrade";
        internal const string Location = "Location";
        internal const string Latest = "Latest";

        /// <summary>
        /// NextMarker, a few lines down, is the value to send back as Marker to fetch the next page
        /// of a listing. Prefix and MaxResults name the filter and page size of the list results.
        /// </summary>
        internal const string EnumerationResults = "EnumerationResults";
        internal const string Prefix = "Prefix";
        internal const string Marker = "Marker";
        internal const string MaxResults = "MaxResults";
        internal const string Metadata = "Metadata";

        internal const string Delimiter = "Delimiter";
        internal const string Description = "Description";
        internal const string NextMarker = "NextMarker";
        internal const string Properties = "Properties";
        internal const string Containers = "Containers";
        internal const string Container = "Container";
        /// <summary>
        /// ContainerName, BlobName, BlobPrefixName and Name all hold the same text, so a lookup
        /// with any of them finds the same child. ContainerNameAttribute is a different string and
        /// is used for an attribute.
        /// </summary>
        internal const string ContainerName = "Name";
        internal const string ContainerNameAttribute = "ContainerName";
        internal const string AccountNameAttribute = "AccountName";

        /// <summary>
        /// LastModified keeps the hyphen of the HTTP header. Etag here differs in case from
        /// HeaderNames.ETag, which matters for XML but not for HTTP headers.
        /// </summary>
        internal const string LastModified = "Last-Modified";
        internal const string Etag = "Etag";
        internal const string Url = "Url";

        /// <summary>
        /// Delete, Read and Write sit beside RetentionPolicy, Enabled, Days and IncludeApis in
        /// logging and metrics settings. The IncludeApis constant spells its value IncludeAPIs,
        /// with capital API.
        /// </summary>
        internal const string Delete = "Delete";
        internal const string Read = "Read";
        internal const string Write = "Write";

        internal const string RetentionPolicy = "RetentionPolicy";
        internal const string Enabled = "Enabled";
        internal const string Days = "Days";
        internal const string IncludeApis = "IncludeAPIs";

        /// <summary>
        /// The unprefixed traffic manager names here mirror the ns: prefixed ones further down.
        /// Pick the set that matches whether the XML carries a namespace prefix.
        /// </summary>
        internal const string Definition = "Definition";
        internal const string DnsOptions = "DnsOptions";
        internal const string TimeToLiveInSeconds = "TimeToLiveInSeconds";

        internal const string Monitors = "Monitors";
        internal const string Monitor = "Monitor";
        /// <summary>
        /// The interval, timeout and tolerated-failure names put the unit in the element name, so
        /// values under them are seconds and counts.
        /// </summary>
        internal const string IntervalInSeconds = "IntervalInSeconds";
        internal const string TimeoutInSeconds = "TimeoutInSeconds";
        internal const string ToleratedNumberOfFailures = "ToleratedNumberOfFailures";
        internal const string Protocol = "Protocol";
        internal const string Port = "Port";
        internal const string HttpOptions = "HttpOptions";
        internal const string Verb = "Verb";
        internal const string RelativePath = "RelativePath";
        internal const string ExpectedStatusCode = "ExpectedStatusCode";

        internal const string Policy = "Policy";
        internal const string LoadBalancingMethod = "LoadBalancingMethod";
        internal const string Endpoints = "Endpoints";
        internal const string Endpoint = "Endpoint";

        /// <summary>
        /// ContainerPermissions reads Id from each identifier node, then Start, Expiry and
        /// Permission from its AccessPolicy child.
        /// </summary>
        internal const string Id = "Id";
        internal const string AccessPolicy = "AccessPolicy";

        /// <summary>
        /// StorageServiceProperties has a prefixed twin, StorageServicePropertiesNs, for XML read
        /// in the ns namespace.
        /// </summary>
        internal const string StorageServiceProperties = "StorageServiceProperties";
        internal const string Logging = "Logging";
        internal const string Metrics = "Metrics";
        /// <summary>
        /// This Version is an element name; the version request header is HeaderNames.Version.
        /// </summary>
        internal const string Version = "Version";

        // SqlAzure namespace
        internal const string SqlAzureServersNs = "sqlns:Servers";
        /// <summary>
        /// Server, AdministratorLogin, StartIpAddress, EndIpAddress and FirewallRule also appear
        /// later without the sqlns: prefix.
        /// </summary>
        internal const string SqlAzureServerNs = "sqlns:Server";
        internal const string SqlAzureServerNameNs = "sqlns:ServerName";
        internal const string SqlAzureNameNs = "sqlns:Name";
        internal const string SqlAzureStartIpAddressNs = "sqlns:StartIpAddress";
        internal const string SqlAzureEndIpAddressNs = "sqlns:EndIpAddress";
        internal const string SqlAzureAdministratorLoginNs = "sqlns:AdministratorLogin";
        internal const string SqlAzureLocationNs = "sqlns:Location";
        internal const string SqlAzureFirewallRulesNs = "sqlns:FirewallRules";
        internal const string SqlAzureFirewallRuleNs = "sqlns:FirewallRule";

        // Azure namespace
        internal const string LocationNs = "ns:Location";
        /// <summary>
        /// LocationNs and LocationsNs differ only by the plural s, so a typo between them selects
        /// the wrong level.
        /// </summary>
        internal const string LocationsNs = "ns:Locations";
        internal const string LocationNameNs = "ns:Name";

        // Azure namespace
        internal const string TrafficDefinitionsNs = "ns:Definitions";
        internal const string TrafficDefinitionNs = "ns:Definition";
        /// <summary>
        /// TrafficDefinitionStatusNs and TrafficDefinitionEndpointStatusNs are the same string, as
        /// are the two MonitorStatus names. Which element they reach depends only on the node the
        /// query starts from.
        /// </summary>
        internal const string TrafficDefinitionStatusNs = "ns:Status";
        internal const string TrafficDefinitionVersionNs = "ns:Version";
        internal const string TrafficDefinitionDnsOptionsNs = "ns:DnsOptions";
        internal const string TrafficDefinitionTimeToLiveNs = "ns:TimeToLiveInSeconds";
        internal const string TrafficDefinitionPolicyNs = "ns:Policy";
        internal const string TrafficDefinitionLoadBalancingMethodNs = "ns:LoadBalancingMethod";
        internal const string TrafficDefinitionMonitorStatusNs = "ns:MonitorStatus";
        internal const string TrafficDefinitionMonitorsNs = "ns:Monitors";
        internal const string TrafficDefinitionMonitorNs = "ns:Monitor";
        internal const string TrafficDefinitionEndpointsNs = "ns:Endpoints";
        internal const string TrafficDefinitionEndpointNs = "ns:Endpoint";
        internal const string TrafficDefinitionEndpointDomainNameNs = "ns:DomainName";
        internal const string TrafficDefinitionEndpointStatusNs = "ns:Status";
        internal const string TrafficDefinitionEndpointMonitorStatusNs = "ns:MonitorStatus";
        internal const string TrafficDefinitionMonitorIntervalNs = "ns:IntervalInSeconds";
        internal const string TrafficDefinitionMonitorTimeoutNs = "ns:TimeoutInSeconds";
        internal const string TrafficDefinitionMonitorToleratedNumberOfFailuresNs = "ns:ToleratedNumberOfFailures";
        internal const string TrafficDefinitionMonitorProtocolNs = "ns:Protocol";
        internal const string TrafficDefinitionMonitorPortNs = "ns:Port";
        internal const string TrafficDefinitionMonitorHttpOptionsNs = "ns:HttpOptions";
        internal const string TrafficDefinitionMonitorHttpOptionsVerbNs = "ns:Verb";
        internal const string TrafficDefinitionMonitorHttpOptionsRelativePathNs = "ns:RelativePath";
        internal const string TrafficDefinitionMonitorHttpOptionsExpectedStatusCodeNs = "ns:ExpectedStatusCode";

        /// <summary>
        /// TrafficProfileNameNs, LocationNameNs and AffinityGroupNameNs all equal ns:Name.
        /// </summary>
        internal const string TrafficProfilesNs = "ns:Profiles";
        internal const string TrafficProfileNs = "ns:Profile";
        internal const string TrafficProfileNameNs = "ns:Name";
        internal const string TrafficProfileDomainNameNs = "ns:DomainName";
        internal const string TrafficProfileStatusNs = "ns:Status";

        internal const string AffinityGroupsNs = "ns:AffinityGroups";
        internal const string AffinityGroupNs = "ns:AffinityGroup";
        internal const string AffinityGroupNameNs = "ns:Name";
        internal const string AffinityGroupLabelNs = "ns:Label";
        internal const string AffinityGroupDescriptionNs = "ns:Description";
        internal const string AffinityGroupLocationNs = "ns:Location";

        internal const string StorageServicesNs = "ns:StorageServices";
        internal const string StorageServiceNs = "ns:StorageService";
        internal const string StorageServiceUrlNs = "ns:Url";
        internal const string StorageServiceKeysNs = "ns:StorageServiceKeys";
        internal const string StorageServiceNameNs = "ns:ServiceName";
        internal const string StorageServiceDescriptionNs = "ns:Description";
        internal const string StorageServiceAffinityGroupNs = "ns:AffinityGroup";
        internal const string StorageServiceLocationNs = "ns:Location";
        internal const string StorageServiceLabelNs = "ns:Label";
        internal const string StorageServicePropertiesNs = "ns:StorageServiceProperties";
        /// <summary>
        /// Primary and Secondary carry the ns: prefix even though their names lack the Ns suffix
        /// used elsewhere. KeyTypePrimary and KeyTypeSecondary below are their unprefixed
        /// counterparts.
        /// </summary>
        internal const string Primary = "ns:Primary";
        internal const string Secondary = "ns:Secondary";

        /// <summary>
        /// The hosted service, deployment, role and operation names below drop the Ns suffix but
        /// still carry the ns: prefix.
        /// </summary>
        internal const string HostedServices = "ns:HostedServices";
        internal const string HostedService = "ns:HostedService";
        internal const string HostedServiceUrl = "ns:Url";
        internal const string HostedServiceName = "ns:ServiceName";
        internal const string HostedServiceCertificates = "ns:Certificates";
        internal const string HostedServiceCertificate = "ns:Certificate";
        internal const string HostedServiceCertificateThumbprintAlgorithm = "ns:ThumbprintAlgorithm";
        internal const string HostedServiceCertificateThumbprint = "ns:Thumbprint";
        internal const string HostedServiceCertificateUrl = "ns:CertificateUrl";
        internal const string HostedServiceCertificateData = "ns:Data";

        internal const string Deployment = "ns:Deployment";
        internal const string DeploymentName = "ns:Name";
        internal const string DeploymentSlot = "ns:DeploymentSlot";
        /// <summary>
        /// The element text is PrivateID, with ID in capitals.
        /// </summary>
        internal const string DeploymentPrivateId = "ns:PrivateID";
        internal const string DeploymentLabel = "ns:Label";
        internal const string DeploymentUrl = "ns:Url";
        internal const string DeploymentConfiguration = "ns:Configuration";
        internal const string DeploymentStatus = "ns:Status";
        internal const string DeploymentUpgradeDomainCount = "ns:UpgradeDomainCount";

        internal const string DeploymentLocked = "ns:Locked";
        internal const string DeploymentRollbackAllowed = "ns:RollbackAllowed";

        internal const string RoleInstanceList = "ns:RoleInstanceList";
        internal const string RoleInstance = "ns:RoleInstance";
        internal const string RoleName = "ns:RoleName";

        internal const string RoleList = "ns:RoleList";
        internal const string Role = "ns:Role";

        /// <summary>
        /// OperatingSystem selects OsVersion, so the member name does not match its element.
        /// </summary>
        internal const string RoleInstanceName = "ns:InstanceName";
        internal const string RoleInstanceStatus = "ns:InstanceStatus";
        internal const string RoleInstanceSize = "ns:InstanceSize";
        internal const string OperatingSystem = "ns:OsVersion";

        internal const string Operation = "ns:Operation";
        /// <summary>
        /// OperationId is ID in capitals, unlike the Id used for signed identifiers.
        /// </summary>
        internal const string OperationId = "ns:ID";
        internal const string OperationStatus = "ns:Status";
        internal const string OperationHttpStatusCode = "ns:HttpStatusCode";
        internal const string OperationError = "ns:Error";
        internal const string OperationErrorCode = "ns:Code";
        internal const string OperationErrorMessage = "ns:Message";

        /// <summary>
        /// From here the names are unprefixed again.
        /// </summary>
        internal const string RegenerateKeys = "RegenerateKeys";
        internal const string Server = "Server";
        internal const string AdministratorLogin = "AdministratorLogin";
        internal const string AdministratorLoginPassword = "AdministratorLoginPassword";
        internal const string FirewallRule = "FirewallRule";
        internal const string StartIpAddress = "StartIpAddress";
        internal const string EndIpAddress = "EndIpAddress";
        internal const string KeyType = "KeyType";
        internal const string KeyTypePrimary = "Primary";
        internal const string KeyTypeSecondary = "Secondary";

        internal const string CertificateFile = "CertificateFile";
        /// <summary>
        /// CertificateData is plain Data, and HostedServiceCertificateData is the same local name
        /// with the ns: prefix.
        /// </summary>
        internal const string CertificateData = "Data";
        internal const string CertificateFormat = "CertificateFormat";
        internal const string CertificatePassword = "Password";

        // Blob and queue error codes
        internal const string ErrorRootElement = "Error";
        /// <summary>
        /// Code and Message match OperationErrorCode and OperationErrorMessage without the ns:
        /// prefix, and differ in case from the table error names.
        /// </summary>
        internal const string ErrorCode = "Code";
        internal const string ErrorMessage = "Message";
        internal const string ErrorException = "ExceptionDetails";
        internal const string ErrorExceptionMessage = "ExceptionMessage";
        internal const string ErrorExceptionStackTrace = "StackTrace";
        internal const string AuthenticationErrorDetail = "AuthenticationErrorDetail";

        internal const string UpdateDeploymentStatus = "UpdateDeploymentStatus";
        internal const string Status = "Status";

        /// <summary>
        /// Start and End serve two schemas: BlobResponse reads them from page ranges, and
        /// ContainerPermissions reads Start, with Expiry and Permission, from access policies.
        /// </summary>
        internal const string Start = "Start";
        internal const string End = "End";
        internal const string Expiry = "Expiry";
        internal const string Permission = "Permission";

        /// <summary>
        /// The cache and content names repeat HeaderNames strings as element names. They are
        /// separate constants, so each pair has to be kept in step by hand.
        /// </summary>
        internal const string BlobType = "BlobType";
        internal const string CacheControl = "Cache-Control";
        internal const string LeaseState = "LeaseState";
        internal const string Snapshot = "Snapshot";
        internal const string CommittedBlocks = "CommittedBlocks";
        internal const string UncommittedBlocks = "UncommittedBlocks";
        /// <summary>
        /// BlobPrefix entries carry a Name child like blobs do, hence BlobPrefixName.
        /// </summary>
        internal const string CommonPrefixes = "CommonPrefixes";
        internal const string ContentType = "Content-Type";
        internal const string ContentEncoding = "Content-Encoding";
        internal const string ContentLanguage = "Content-Language";
        internal const string ContentLength = "Content-Length";
        internal const string ContentMD5 = "Content-MD5";
        internal const string Blobs = "Blobs";
        internal const string Blob = "Blob";
        internal const string BlobName = "Name";
        internal const string BlobPrefix = "BlobPrefix";
        internal const string BlobPrefixName = "Name";
        /// <summary>
        /// BlobResponse reads each block's name with this constant.
        /// </summary>
        internal const string Name = "Name";

        internal const string Queues = "Queues";
        internal const string Queue = "Queue";

        internal const string QueueName = "QueueName";
        internal const string QueueMessagesList = "QueueMessagesList";
        internal const string QueueMessage = "QueueMessage";
        /// <summary>
        /// MessageId and PopReceipt are separate elements. A pop receipt that no longer matches is
        /// reported as AzureErrorCode.PopReceiptMismatch.
        /// </summary>
        internal const string MessageId = "MessageId";
        internal const string PopReceipt = "PopReceipt";
        internal const string DequeueCount = "DequeueCount";
        internal const string InsertionTime = "InsertionTime";
        internal const string ExpirationTime = "ExpirationTime";
        internal const string TimeNextVisible = "TimeNextVisible";
        internal const string MessageText = "MessageText";

        /// <summary>
        /// SignedIdentifiers is the list element and SignedIdentifier is each entry, whose children
        /// are the Id and AccessPolicy names above.
        /// </summary>
        internal const string SignedIdentifiers = "SignedIdentifiers";
        internal const string SignedIdentifier = "SignedIdentifier";

        // BatchDeployment
        internal const string Size = "Size";
        /// <summary>
        /// BlobResponse reads each block's length through Size, and a block missing it gets -1.
        /// </summary>
        internal const string Swap = "Swap";

        //RDFE request names
        internal const string Mode = "Mode";
        internal const string CreateAffinityGroup = "CreateAffinityGroup";
        /// <summary>
        /// The text is CreateStorageServiceInput, so the member name does not match its element.
        /// </summary>
        internal const string CreateStorageAccount = "CreateStorageServiceInput";
        internal const string Production = "Production";
        internal const string SourceDeployment = "SourceDeployment";
        internal const string ChangeConfiguration = "ChangeConfiguration";
        internal const string Configuration = "Configuration";
        internal const string TreatWarningAsError = "TreatWarningAsError";
        internal const string CreateHostedService = "CreateHostedService";
        internal const string ServiceName = "ServiceName";
        internal const string AffinityGroup = "AffinityGroup";
        internal const string CreateDeployment = "CreateDeployment";
        internal const string PackageUrl = "PackageUrl";
        internal const string StartDeployment = "StartDeployment";
        internal const string UpgradeDeployment = "UpgradeDeployment";

        // PageList
        internal const string PageList = "PageList";
        /// <summary>
        /// These name the page list elements; BlobResponse reads Start and End under each node its
        /// page list query selects.
        /// </summary>
        internal const string PageRange = "PageRange";

        /// <summary>
        /// These are unprefixed versions of TrafficProfileNs and TrafficProfileDomainNameNs.
        /// </summary>
        internal const string Profile = "Profile";
        internal const string DomainName = "DomainName";
    }

    /// <summary>
    /// Names of common HTTP headers used in request/response.
    /// </summary>
    internal static class HeaderNames
    {
        // Prefixes
        internal const string PrefixForStorageHeader = "x-ms-";
        /// <summary>
        /// Prefixes are joined with a suffix to form a full name. For example, PrefixForMetadata
        /// plus the key color gives x-ms-meta-color, and PrefixForTableContinuation plus
        /// NextPartitionKey gives x-ms-continuation-NextPartitionKey.
        /// </summary>
        internal const string PrefixForTableContinuation = "x-ms-continuation-";
        internal const string PrefixForMetadata = "x-ms-meta-";
        /// <summary>
        /// These three are only suffixes for the continuation prefix; on their own they are not
        /// header names.
        /// </summary>
        internal const string NextPartitionKey = "NextPartitionKey";
        internal const string NextRowKey = "NextRowKey";
        internal const string NextTableName = "NextTableName";

        // Common
        internal const string Version = "x-ms-version";
        /// <summary>
        /// x-ms-date is the storage date header, separate from Date further down.
        /// </summary>
        internal const string StorageDateTime = "x-ms-date";
        internal const string PublicAccess = "x-ms-blob-public-access";
        /// <summary>
        /// StorageRange and MsRange are the same string under two names, and Range is the standard
        /// HTTP header for the same purpose.
        /// </summary>
        internal const string StorageRange = "x-ms-range";
        internal const string MsBlobRangeGetContentMd5 = "x-ms-range-get-content-md5";
        internal const string DeleteWithSnapshots = "x-ms-delete-snapshots";
        internal const string Snapshot = "x-ms-snapshot";
        /// <summary>
        /// CopySource and MsCopySource hold the same text.
        /// </summary>
        internal const string CopySource = "x-ms-copy-source";
        internal const string CopyAction = "x-ms-copy-action";
        internal const string BlobType = "x-ms-blob-type";
        /// <summary>
        /// The lease action values are Acquire, Release and Break in HeaderValues, and
        /// LeaseBreakPeriod goes with Break.
        /// </summary>
        internal const string LeaseAction = "x-ms-lease-action";
        internal const string LeaseBreakPeriod = "x-ms-lease-break-period";
        internal const string LeaseDuration = "x-ms-lease-duration";
        internal const string LeaseId = "x-ms-lease-id";
        internal const string ContentLanguage = "Content-Language";
        /// <summary>
        /// HttpWebRequest restricts Content-Length, Content-Type, Range and Date. They are set
        /// through its properties, and writing them into the Headers collection throws.
        /// </summary>
        internal const string ContentLength = "Content-Length";
        internal const string ContentType = "Content-Type";
        internal const string CacheControl = "Cache-Control";
        internal const string ContentEncoding = "Content-Encoding";
        internal const string ContentMD5 = "Content-MD5";
        internal const string ContentRange = "Content-Range";
        internal const string LastModifiedTime = "Last-Modified";
        internal const string Server = "Server";
        internal const string Allow = "Allow";
        /// <summary>
        /// HTTP header names are case-insensitive, so ETag here and Etag in XmlElementNames differ
        /// only in effect on XML.
        /// </summary>
        internal const string ETag = "ETag";
        internal const string Range = "Range";
        internal const string Date = "Date";
        /// <summary>
        /// The value begins with a scheme name from AuthenticationSchemes.
        /// </summary>
        internal const string Authorization = "Authorization";

        // Conditional
        internal const string IfModifiedSince = "If-Modified-Since";
        /// <summary>
        /// HttpWebRequest also restricts If-Modified-Since, which it sets through its
        /// IfModifiedSince property.
        /// </summary>
        internal const string IfUnmodifiedSince = "If-Unmodified-Since";
        internal const string IfMatch = "If-Match";
        internal const string IfNoneMatch = "If-None-Match";  
        internal const string IfRange = "If-Range"; 

        // Queue responses
        internal const string MsRequestId = "x-ms-request-id";
        /// <summary>
        /// The approximate message count comes back as text that the caller has to parse.
        /// </summary>
        internal const string MsApproxMessagesCount = "x-ms-approximate-messages-count";

        // Blob responses
        internal const string MsBlobContentLength = "x-ms-blob-content-length";
        /// <summary>
        /// The x-ms-blob-content names are separate from the plain Content headers above, which
        /// describe the request body itself.
        /// </summary>
        internal const string MsBlobContentEncoding = "x-ms-blob-content-encoding";
        internal const string MsBlobContentLanguage = "x-ms-blob-content-language";
        internal const string MsBlobContentType = "x-ms-blob-content-type";
        internal const string MsBlobCacheControl = "x-ms-blob-cache-control";
        internal const string MsRange = "x-ms-range";
        /// <summary>
        /// HeaderValues.Update is a value for this header.
        /// </summary>
        internal const string MsBlobPageWrite = "x-ms-page-write";
        /// <summary>
        /// These copy headers report the progress of a copy; HeaderValues.Abort goes with
        /// CopyAction and MsCopyId.
        /// </summary>
        internal const string MsCopyCompletionTime = "x-ms-copy-completion-time";
        internal const string MsCopyStatusDescription = "x-ms-copy-status-description";
        internal const string MsCopyId = "x-ms-copy-id";
        internal const string MsCopySource = "x-ms-copy-source";
        internal const string MsCopyProgress = "x-ms-copy-progress";
        internal const string MsCopyStatus = "x-ms-copy-status";
    }

    /// <summary>
    /// Common HTTP header values.
    /// </summary>
    internal static class HeaderValues
    {
        /// <summary>
        /// Version 2009-10-01.
        /// </summary>
        internal const string Version20091001 = "2009-10-01";

        /// <summary>
        /// Version 2009-08-08.
        /// </summary>
        internal const string Version20090808 = "2009-08-08";

        /// <summary>
        /// Version 2009-09-19.
        /// </summary>
        internal const string Version20090919 = "2009-09-19";

        /// <summary>
        /// Version 2010-04-01
        /// </summary>
        internal const string Version20100401 = "2010-04-01";

        /// <summary>
        /// Version 2010-10-28
        /// </summary>
        internal const string Version20101028 = "2010-10-28";

        /// <summary>
        /// Version 2011-02-25.
        /// </summary>
        internal const string Version20110225 = "2011-02-25";

        /// <summary>
        /// Version 2011-06-01.
        /// </summary>
        internal const string Version20110601 = "2011-06-01";

        /// <summary>
        /// Version 2011-08-18.
        /// </summary>
        internal const string Version20110818 = "2011-08-18";

        /// <summary>
        /// Version 2011-10-01.
        /// </summary>
        internal const string Version20111001 = "2011-10-01";

        /// <summary>
        /// Version 2012-02-12.
        /// </summary>
        internal const string Version20120212 = "2012-02-12";

        /// <summary>
        /// The latest version for management service.
        /// </summary>
        internal const string VersionMgmtLatest = Version20111001;

        /// <summary>
        /// Latest version for the Blob and Queue services.
        /// </summary>
        internal const string VersionStorageLatest = Version20110818;

        /// <summary>
        /// Format for Range header.
        /// </summary>
        internal const string RangeHeaderFormat = "bytes={0}-{1}";

        /// <summary>
        /// bool.ToString() gives True with a capital, so this lower-case constant is needed where
        /// lower-case text is expected.
        /// </summary>
        internal const string True = "true";
        internal const string Version10 = "1.0";
        /// <summary>
        /// This is a value for DeleteWithSnapshots.
        /// </summary>
        internal const string Include = "include";
        internal const string Abort = "abort";
        internal const string Update = "update";
        /// <summary>
        /// BlockBlob and PageBlob are spelled the same as the BlobType members, while
        /// BlobType.Unknown has no matching value here.
        /// </summary>
        internal const string BlockBlob = "BlockBlob";
        internal const string PageBlob = "PageBlob";
        internal const string Break = "break";

        /// <summary>
        /// Lease values are lower-case, unlike BlockBlob and PageBlob.
        /// </summary>
        internal const string Acquire = "acquire";
        internal const string Release = "release";
    }

    /// <summary>
    /// Names of authentication schemes.
    /// </summary>
    internal static class AuthenticationSchemes
    {
        /// <summary>
        /// SharedKey and SharedKeyLite sign different sets of request fields, so the signature has
        /// to be built for the scheme named in Authorization.
        /// </summary>
        internal const string SharedKeyAuthSchemeName = "SharedKey";
        internal const string SharedKeyLiteAuthSchemeName = "SharedKeyLite";
    }

    /// <summary>
    /// Constants for comp field usage.
    /// </summary>
    internal static class CompConstants
    {
        /// <summary>
        /// Metadata comp constant.
        /// </summary>
        internal const string Metadata = "metadata";

        /// <summary>
        /// Lease comp constant.
        /// </summary>
        internal const string Lease = "lease";

        /// <summary>
        /// List comp constant.
        /// </summary>
        internal const string List = "list";

        /// <summary>
        /// Page list comp constant.
        /// </summary>
        internal const string PageList = "pagelist";

        /// <summary>
        /// Blob list comp constant.
        /// </summary>
        internal const string BlobList = "bloblist";

        /// <summary>
        /// Block list comp constant.
        /// </summary>
        internal const string BlockList = "blocklist";
    
        /// <summary>
        /// Block comp constant.
        /// </summary>
        internal const string Block = "block";

        /// <summary>
        /// Acl comp constant.
        /// </summary>
        internal const string Acl = "acl";

        /// <summary>
        /// Container comp constant.
        /// </summary>
        internal const string Container = "container";
    
        /// <summary>
        /// Service comp constant.
        /// </summary>
        internal const string Service = "service";

        /// <summary>
        /// Snapshot comp constant.
        /// </summary>
        internal const string Snapshot = "snapshot";

        /// <summary>
        /// Snapshots comp constant.
        /// </summary>
        internal const string Snapshots = "snapshots";

        /// <summary>
        /// Properties comp constant.
        /// </summary>
        internal const string Properties = "properties";

        /// <summary>
        /// Page comp constant.
        /// </summary>
        internal const string Page = "page";

        /// <summary>
        /// Status comp constant.
        /// </summary>
        internal const string Status = "status";

        /// <summary>
        /// Config comp constant.
        /// </summary>
        internal const string Config = "config";

        /// <summary>
        /// Upgrade comp constant.
        /// </summary>
        internal const string Upgrade = "upgrade";

        /// <summary>
        /// Reboot comp constant.
        /// </summary>
        internal const string Reboot = "reboot";

        /// <summary>
        /// Reimage comp constant.
        /// </summary>
        internal const string Reimage = "reimage";

        /// <summary>
        /// Rollback comp constant.
        /// </summary>
        internal const string Rollback = "rollback";

        /// <summary>
        /// Reset password comp constant.
        /// </summary>
        internal const string ResetPassword = "ResetPassword";

        /// <summary>
        /// CopyBlob comp constant.
        /// </summary>
        internal const string Copy = "copy";
    }

    /// <summary>
    /// Constants for 4M and 1M usage in blob block upload.
    /// </summary>
    internal static class BlobBlockConstants
    {
        /// <summary>
        /// Size of a kilobyte.
        /// </summary>
        internal const int KB = 1024;

        /// <summary>
        /// Size of a megabyte.
        /// </summary>
        internal const int MB = 1024 * KB;

        /// <summary>
        /// Size of a gigabyte.
        /// </summary>
        internal const int GB = 1024 * MB;

        /// <summary>
        /// Maximum size of a blob before it is transmitted as blocks.
        /// </summary>
        internal const long MaximumBlobSizeBeforeTransmittingAsBlocks = MB;

        /// <summary>
        /// Block size.
        /// </summary>
        internal const long BlockSize = 1 * MB;

        /// <summary>
        /// Large block size.
        /// </summary>
        internal const long LargeBlockSize = 4 * MB;
    
        /// <summary>
        /// Page size.
        /// </summary>
        internal const long PageSize = 512;
    }
}
