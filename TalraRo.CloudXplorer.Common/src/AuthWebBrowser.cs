using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common
{
	/// <summary>The browser control of the providers' sign-in dialogs.</summary>
	public class AuthWebBrowser : WebBrowser
	{
	}
}
