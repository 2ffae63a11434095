/*
 * Lets a user pick a role instance of a hosted service deployment slot. The model holds the
 * subscription, service, slot, loaded instances and the chosen one. LoadRoleInstances fetches the
 * slot's deployment on a BackgroundWorker, refills the model's list in the completion handler and
 * then calls the callback with the error or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class SelectRoleInstanceModel
    {
        public ISubscriptionProperties Subscription { get; private set; }
        public HostedService Service { get; private set; }
        public DeploymentSlot Slot { get; private set; }
        public RoleInstance SelectedRoleInstance { get; set; }
        public List<RoleInstance> RoleInstances { get; private set; }

        public SelectRoleInstanceModel(ISubscriptionProperties subscription, HostedService service, DeploymentSlot slot)
        {
            Subscription = subscription;
            Service = service;
            Slot = slot;
            RoleInstances = new List<RoleInstance>();
        }
    }

    internal class SelectRoleInstanceController
    {
        public SelectRoleInstanceModel Model { get; private set; }

        public SelectRoleInstanceController(ISubscriptionProperties subscription, HostedService service, DeploymentSlot slot)
        {
            Model = new SelectRoleInstanceModel(subscription, service, slot);
        }

        public void LoadRoleInstances(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var deployment = Model.Service.GetDeployment(Model.Slot);
                // A slot with no deployment gives a null result, which leaves the list empty.
                e.Result = (deployment != null ? deployment.RoleInstances : null);                                
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // On error the previous list is kept unchanged.
                if (e.Error == null)
                {
                    Model.RoleInstances.Clear();
                    if (e.Result != null)
                    {
                        // Sorted by role name then instance name, e.g. Web/1, Worker/0, Web/0
                        // becomes Web/0, Web/1, Worker/0.
                        Model.RoleInstances.AddRange(((IEnumerable<RoleInstance>)e.Result).OrderBy(x => x.RoleName).ThenBy(x => x.Name));
                    }
                }
                // The callback runs on success and on failure alike.
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }
    }
}
