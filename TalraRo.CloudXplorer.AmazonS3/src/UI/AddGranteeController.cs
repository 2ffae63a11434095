/*
 * Holds the AddGranteeModel that the add-grantee dialog fills in; an empty model is created with
 * the controller.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class AddGranteeController
    {
        public AddGranteeModel Model { get; private set; }

        public AddGranteeController()
        {
            Model = new AddGranteeModel();
        }
    }
}
