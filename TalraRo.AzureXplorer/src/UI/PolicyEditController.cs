/*
 * Builds a PolicyEditModel from a shared access policy and its kind once, at construction,
 * exposing it through Model.
 */
namespace TalraRo.AzureXplorer.UI
{
    using TalraRo.AzureXplorer.Services;

    internal class PolicyEditController
    {
        public PolicyEditModel Model { get; private set; }

        public PolicyEditController(SharedAccessPolicy policy, PolicyKind kind)
        {
            this.Model = new PolicyEditModel(policy, kind);
        }
    }
}
