// Starts azurite (same arguments) with the Shared Key rule for Content-Length that each request's x-ms-version asks for.
// From 2015-02-21 on a zero Content-Length signs as an empty line; before it (AzureXplorer's 023 sends 2009-09-19 to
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
// Queue SAS before 2015-04-05 (AzureXplorer's 023 signs 2012-02-12) names the queue "/account/queue" and ends with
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
require(path.join(dist, "azurite.js"));
