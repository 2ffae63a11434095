/*
 * Carries the grantee text entered in the add-grantee dialog back to its caller.
 */
namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class AddGranteeModel
    {
        public string Grantee { get; set; }
    }
}
