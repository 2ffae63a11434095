/*
 * Builds a ServiceNamespacePropertiesModel from the given properties; the parameterless
 * constructor passes null instead.
 */
namespace TalraRo.AzureXplorer.UI
{

	internal class ServiceNamespacePropertiesController
	{
		#region Public Properties

		public ServiceNamespacePropertiesModel Model { get; private set; }

		#endregion

		public ServiceNamespacePropertiesController() : this(null)
		{
		}

		public ServiceNamespacePropertiesController(IServiceNamespaceProperties properties)
		{
			this.Model = new ServiceNamespacePropertiesModel(properties);
		}
	}
}
