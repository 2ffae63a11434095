/*
 * Contract for any type that updates itself from a Deployment through Update.
 */
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
	interface ICommandContainer
	{
		void Update(Deployment deployment);
	}
}
