using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TalraRo.Updater.Net;
using TalraRo.Updater.UI;

[assembly: InternalsVisibleTo("Updater.Tests")]

namespace TalraRo.Updater
{
    internal static class Program
    {
        /// <summary>
        /// The products start the updater from their own folder with that folder as the working
        /// directory; the product there is the one to update.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateUpdateForm(Environment.CurrentDirectory, ConfigurationManager.AppSettings["UpdateUrl"]));
        }

        /// <summary>
        /// Checks for an update of the product in <paramref name="programFolder"/> and returns the
        /// wizard that offers it, tells that there is none, or shows why the check failed.
        /// </summary>
        internal static Form CreateUpdateForm(string programFolder, string updateUrl)
        {
            var wizard = new UpdateWizardControl();
            var propertyBag = IoC.Resolve<PropertyBag>();
            try
            {
                string self = typeof(Program).Assembly.Location;
                var program = Directory.GetFiles(programFolder, "*.exe")
                    .Where(path => !string.Equals(Path.GetFullPath(path), self, StringComparison.OrdinalIgnoreCase))
                    .Select(FileVersionInfo.GetVersionInfo)
                    .FirstOrDefault(info => !string.IsNullOrEmpty(info.ProductName));
                if (program == null)
                    throw new FileNotFoundException();
                propertyBag.Set(Property.Product, program.ProductName);

                if (new UpdateClient(updateUrl).CheckForUpdate(program.ProductName, new Version(program.FileVersion), propertyBag))
                {
                    wizard.CreatePage<UpdateAvailableUI>();
                    wizard.CreatePage<DownloadUpdateUI>();
                    wizard.CreatePage<InstallUpdateUI>();
                    wizard.CreatePage<ErrorUI>();
                }
                else
                {
                    wizard.CreatePage<NoUpdateUI>();
                }
            }
            catch (Exception exception)
            {
                propertyBag.Set(Property.Exception, exception);
                wizard.CreatePage<ErrorUI>();
            }

            var form = new Form
            {
                Text = propertyBag.Get<string>(Property.Product),
                ClientSize = new Size(520, 320),
                StartPosition = FormStartPosition.CenterScreen
            };
            form.Controls.Add(wizard);
            return form;
        }
    }
}
