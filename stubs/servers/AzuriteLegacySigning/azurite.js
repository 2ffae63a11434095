// Starts azurite (same arguments) with the Shared Key rule for Content-Length that each request's x-ms-version asks for.
// From 2015-02-21 on a zero Content-Length signs as an empty line; before it (AzureXplorer.Services sends 2009-09-19 to
// development storage) it signs as "0". Azurite applies the newer rule to every version.
"use strict";
const path = require("path");
const dist = path.join(__dirname, "../../../node_modules/azurite/dist/src");
for (const file of ["blob/authentication/BlobSharedKeyAuthenticator", "queue/authentication/QueueSharedKeyAuthenticator"]) {
  const authenticator = require(path.join(dist, file)).default;
  const getHeaderValueToSign = authenticator.prototype.getHeaderValueToSign;
  authenticator.prototype.getHeaderValueToSign = function (req, headerName) {
    const value = getHeaderValueToSign.call(this, req, headerName);
    const version = req.getHeader("x-ms-version") || "";
    return headerName === "content-length" && value === "" && req.getHeader(headerName) === "0" && version < "2015-02-21"
      ? "0" : value;
  };
}
// Queue SAS before 2015-04-05 (AzureXplorer.Services signs 2012-02-12) names the queue "/account/queue" and ends with
// the identifier and version; azurite builds every version's string the newer way.
const queueSas = require(path.join(dist, "queue/authentication/IQueueSASSignatureValues"));
const generateQueueSASSignature = queueSas.generateQueueSASSignature;
queueSas.generateQueueSASSignature = function (values, accountName, sharedKey) {
  if (!values.version || values.version >= "2015-04-05") return generateQueueSASSignature.apply(this, arguments);
  const utils = require(path.join(dist, "common/utils/utils"));
  const stringToSign = [values.permissions || "", values.startTime || "", values.expiryTime || "",
    `/${accountName}/${values.queueName}`, values.identifier || "", values.version].join("\n");
  return [utils.computeHMACSHA256(stringToSign, sharedKey), stringToSign];
};
// Blob SAS before 2013-08-15 signs permissions, start, expiry, /account/container[/blob], the identifier and the
// version; azurite builds every version's string the newer way.
const blobSas = require(path.join(dist, "blob/authentication/IBlobSASSignatureValues"));
const generateBlobSASSignature = blobSas.generateBlobSASSignature;
blobSas.generateBlobSASSignature = function (values, resource, accountName, sharedKey) {
  if (!values.version || values.version >= "2013-08-15") return generateBlobSASSignature.apply(this, arguments);
  const utils = require(path.join(dist, "common/utils/utils"));
  const stringToSign = [values.permissions || "", values.startTime || "", values.expiryTime || "",
    `/${accountName}/${values.containerName}` + (resource === "b" ? `/${values.blobName}` : ""), values.identifier || "", values.version].join("\n");
  return [utils.computeHMACSHA256(stringToSign, sharedKey), stringToSign];
};
// Copy Blob before 2012-02-12 names its source by path (/account/container/blob) and answers 201, the copy done;
// azurite reads only a URL and answers 202.
const blobHandler = require(path.join(dist, "blob/handlers/BlobHandler")).default;
const BlobStorageContext = require(path.join(dist, "blob/context/BlobStorageContext")).default;
const newUriFromCopySource = blobHandler.prototype.NewUriFromCopySource;
blobHandler.prototype.NewUriFromCopySource = function (copySource, context) {
  return copySource.startsWith("/") ? new URL(copySource, "http://" + new BlobStorageContext(context).request.getHeader("host"))
    : newUriFromCopySource.call(this, copySource, context);
};
const startCopyFromURL = blobHandler.prototype.startCopyFromURL;
// A source on another host (another service's signed URL) is read and stored, as the service copies it; azurite
// copies only within itself.
const blockBlobHandler = require(path.join(dist, "blob/handlers/BlockBlobHandler")).default;
// Put Blob stores the standard Cache-Control, Content-Encoding and Content-Language headers (the storage SDK sends these
// for a single-shot upload) as it does the x-ms-blob-* ones; azurite reads only the latter.
const upload = blockBlobHandler.prototype.upload;
blockBlobHandler.prototype.upload = function (body, contentLength, options, context) {
  const headers = options.blobHTTPHeaders = options.blobHTTPHeaders || {};
  const request = new BlobStorageContext(context).request;
  headers.blobCacheControl = headers.blobCacheControl || request.getHeader("cache-control");
  headers.blobContentEncoding = headers.blobContentEncoding || request.getHeader("content-encoding");
  headers.blobContentLanguage = headers.blobContentLanguage || request.getHeader("content-language");
  return upload.apply(this, arguments);
};
blobHandler.prototype.startCopyFromURL = async function (copySource, options, context) {
  if (!copySource.startsWith("/") && new URL(copySource).host !== new BlobStorageContext(context).request.getHeader("host")) {
    const source = await require("axios").get(copySource, { responseType: "arraybuffer", validateStatus: () => true });
    if (source.status !== 200) throw require(path.join(dist, "blob/errors/StorageErrorFactory")).default.getCannotVerifyCopySource(context.contextId, source.status, "The source could not be read");
    const data = Buffer.from(source.data);
    const result = await blockBlobHandler.prototype.upload.call(this, require("stream").Readable.from([data]), data.length,
      { blobHTTPHeaders: { blobContentType: source.headers["content-type"] } }, context);
    return { statusCode: 202, eTag: result.eTag, lastModified: result.lastModified, requestId: context.contextId,
      version: result.version, date: context.startTime, copyId: require("crypto").randomUUID(), copyStatus: "success" };
  }
  const response = await startCopyFromURL.call(this, copySource, options, context);
  return copySource.startsWith("/") ? { ...response, statusCode: 201 } : response;
};
const copySpec = require(path.join(dist, "blob/generated/artifacts/specifications")).default[44];
copySpec.responses[201] = copySpec.responses[202];
// The service reads x-ms-delete-snapshots without regard to case ("Include"); azurite only in lower case.
const lokiBlobStore = require(path.join(dist, "blob/persistence/LokiBlobMetadataStore")).default;
const deleteBlob = lokiBlobStore.prototype.deleteBlob;
lokiBlobStore.prototype.deleteBlob = function (context, account, container, blob, options) {
  if (options && options.deleteSnapshots) options.deleteSnapshots = options.deleteSnapshots.toLowerCase();
  return deleteBlob.apply(this, arguments);
};
// The service answers a stored access policy's start and expiry in UTC with seven decimals (2019-04-30T16:00:00.0000000Z),
// the form AzureXplorer.Services reads; azurite answers them as they were set.
for (const file of ["blob/handlers/ContainerHandler", "queue/handlers/QueueHandler"]) {
  const handler = require(path.join(dist, file)).default;
  const getAccessPolicy = handler.prototype.getAccessPolicy;
  const sevenDecimals = (time) => time ? new Date(time).toISOString().replace(/Z$/, "0000Z") : time;
  handler.prototype.getAccessPolicy = async function () {
    const response = await getAccessPolicy.apply(this, arguments);
    response.forEach((identifier, i) => response[i] = identifier.accessPolicy ? { ...identifier, accessPolicy: { ...identifier.accessPolicy,
      start: sevenDecimals(identifier.accessPolicy.start), expiry: sevenDecimals(identifier.accessPolicy.expiry) } } : identifier);
    return response;
  };
}
// Mono's HttpWebRequest can lose an answer that comes before it has finished writing its request ("Error writing
// headers"); the storage SDK then sends the request again, and a delete or insert that was done answers 404 or 409. An
// answer with no body (a 204, or a 201 or 202 with no content) is sent 10 ms late.
const response = require("http").ServerResponse.prototype;
const end = response.end;
response.end = function (chunk, ...rest) {
  if (this.headersSent || (chunk && typeof chunk !== "function" && chunk.length)) return end.call(this, chunk, ...rest);
  setTimeout(() => end.call(this, chunk, ...rest), 10);
  return this;
};
require(path.join(dist, "azurite.js"));
