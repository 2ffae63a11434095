/*
 * Performs management operations on one hosted service, identified by its name and by the
 * subscription whose properties build each request. Each method builds a request through
 * ManagementRequest, sends it with RequestHelper, and checks the status in a callback. Any status
 * the method does not accept throws a processed exception; accepted responses are parsed by
 * HostedServiceResponse. Apart from the settable Url, nothing changes between calls.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Reflection;
    using TalraRo.AzureXplorer.Common;

    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class HostedService
    {
        /// <summary>
        /// Both arguments are required, and an empty name is rejected the same way as null.
        /// </summary>
        public HostedService(ISubscriptionProperties subscription, string name)
        {
            if (subscription == null) throw new ArgumentNullException("subscription");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            this.Name = name;
            this.Subscription = subscription;
        }

        public string Name { get; private set; }

        public string Url { get; set; }

        private ISubscriptionProperties Subscription { get; set; }

        /// <summary>
        /// Only a 200 response yields the parsed list; any other status throws.
        /// </summary>
        public IEnumerable<HostedServiceCertificate> ListCertificates()
        {
            IEnumerable<HostedServiceCertificate> certificates = null;
            HttpWebRequest request = ManagementRequest.ListCertificates(this.Subscription, this.Name);
            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    certificates = HostedServiceResponse.ListCertificates(response);
                }
                else
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            return certificates;
        }

        /// <summary>
        /// The request builder hands back the body through stream, which RequestHelper sends with
        /// the request. 200, 201 and 202 all count as success; 202 in HTTP means the work was
        /// accepted but may not be finished.
        /// </summary>
        public void AddCertificate(byte[] rawData, string password)
        {
            System.IO.Stream stream;
            HttpWebRequest request = ManagementRequest.AddCertificate(this.Subscription, this.Name, rawData, password, out stream);
            RequestHelper.SendRequest(request, stream, response =>
            {
                if (response.StatusCode != HttpStatusCode.Accepted &&
                    response.StatusCode != HttpStatusCode.Created &&
                    response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Removes the hosted service itself. Both 200 and 202 are accepted.
        /// </summary>
        public void Delete()
        {
            HttpWebRequest request = ManagementRequest.DeleteHostedService(this.Subscription, this.Name);
            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.Accepted && response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// cert is read for its thumbprint and algorithm, so it must not be null.
        /// </summary>
        public void DeleteCertificate(HostedServiceCertificate cert)
        {
            HttpWebRequest request = ManagementRequest.DeleteCertificate(this.Subscription, this.Name, cert.ThumbprintAlgorithm, cert.Thumbprint);
            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.Accepted &&
                    response.StatusCode != HttpStatusCode.Created &&
                    response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        public string CreateDeployment(
            string deploymentName, 
            string deploymentLabel, 
            string packageUrl, 
            string config, 
            DeploymentSlot slot, 
            bool autoStart)
        {
            // config is the one string argument that is not checked.
            if (string.IsNullOrEmpty(deploymentName)) throw new ArgumentNullException("deploymentName");
            if (string.IsNullOrEmpty(deploymentLabel)) throw new ArgumentNullException("deploymentLabel");
            if (string.IsNullOrEmpty(packageUrl)) throw new ArgumentNullException("packageUrl");

            if (!packageUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !packageUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                packageUrl = "http://" + packageUrl;
            }

            System.IO.Stream stream;
            // The slot is sent as its enum name in lowercase.
            var request = ManagementRequest.CreateDeployment(
                this.Subscription, 
                this.Name, 
                deploymentName, 
                deploymentLabel, 
                packageUrl, 
                config, 
                slot.ToString().ToLowerInvariant(), 
                autoStart, 
                out stream);
            return RequestHelper.SendDeploymentRequest(request, stream);
        }

        /// <summary>
        /// Queries by request id under the subscription only; this service's name is not part of
        /// the request.
        /// </summary>
        public AsyncOperationStatus GetOperationStatus(string msRequestId)
        {
            if (string.IsNullOrEmpty(msRequestId)) throw new ArgumentNullException("msRequestId");

            AsyncOperationStatus status = null;
            HttpWebRequest request = ManagementRequest.GetOperationStatus(this.Subscription, msRequestId);
            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                status = HostedServiceResponse.GetOperationStatus(response);
            });
            return status;
        }

        public Deployment GetDeployment(DeploymentSlot slot)
        {
            Deployment deployment = null;
            HttpWebRequest request = ManagementRequest.GetDeployment(this.Subscription, this.Name, slot.ToString().ToLowerInvariant());
            try
            {
                RequestHelper.SendRequest(request, response =>
                {
                    // A 404 means the slot has no deployment. Whether it comes as a response
                    // status or as an AzureClientException below, the caller gets null.
                    if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NotFound)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        deployment = HostedServiceResponse.GetDeployment(this.Subscription, this, response);
                    }
                });
            }
            catch (AzureClientException ex)
            {
                if (ex.StatusCode == HttpStatusCode.NotFound || ex.GetErrorCode() == AzureErrorCode.ResourceNotFound)
                {
                    return null;
                }

                throw;
            }

            return deployment;
        }
    }
}
