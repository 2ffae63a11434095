/*
 * Backs the create or upgrade deployment dialog by keeping its model and loading a configuration
 * file's whole text into Model.Config.
 */
using System;
using System.IO;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.Helpers;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateUpgradeDeploymentController
    {
        public CreateUpgradeDeploymentModel Model { get; private set; }

        public CreateUpgradeDeploymentController(ISubscriptionProperties subscription,
            DeploymentSlot slot, Deployment deployment)
        {
            Model = new CreateUpgradeDeploymentModel(subscription, slot, deployment);
        }

        /// <summary>
        /// Returns true once the file is read. A non-critical failure goes to the callback, leaves
        /// Model.Config unchanged and returns false, while critical exceptions are rethrown.
        /// </summary>
        public bool LoadConfig(string fileName, Action<Exception> callback)
        {
            try
            {
                Model.Config = File.ReadAllText(fileName);
                return true;
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsExceptionCritical(ex))
                    throw;

                callback(ex);
                return false;
            }
        }
    }
}
