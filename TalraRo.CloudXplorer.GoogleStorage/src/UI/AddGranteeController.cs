/*
 * Creates the AddGranteeModel that AddGranteeForm fills in.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	class AddGranteeController
	{
		#region Public Properties

		public AddGranteeModel Model { get; private set; }

		#endregion
		#region Constructors

		public AddGranteeController()
		{
			Model = new AddGranteeModel();
		}

		#endregion
	}
}
