/*
 * Wizard dialog whose constructor only runs the generated control and event setup.
 */
using System.Windows.Forms;
using ActiproSoftware.Wizard;
using System.Data.SqlClient;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Import;

sealed partial class ExportWizardForm : Form
{
	public ExportWizardForm()
	{
		// Attaches the Load and Shown handlers, so it must run before the form is displayed.
		InitializeComponent();
	}
}
