/*
 * Holds the trimmed grantee text entered in AddGranteeForm.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	class AddGranteeModel
	{
		#region Public Properties

		public string Grantee { get; set; }
		
		#endregion
	}
}
