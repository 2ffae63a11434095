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
require(path.join(dist, "azurite.js"));
