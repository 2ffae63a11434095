/*
 * Dialog for choosing a performance counter and its sample rate, with its data held in a
 * PerfCounterConfigController. Passing null to the constructor makes it a new-counter dialog:
 * categories load asynchronously on Load, and picking a category loads its counter names. Passing
 * an existing counter makes it an edit dialog: category and name are split from its specifier and
 * locked, and only the rate can change. The OK handler writes the specifier and rate back into
 * Controller.Model.Counter before closing with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using Microsoft.WindowsAzure.Diagnostics;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class PerfCounterConfigForm : Form
    {
        /// <summary>
        /// True when the constructor got null, which turns on category and name loading instead of
        /// filling the fields from an existing counter.
        /// </summary>
        private bool IsNew { get; set; }
        /// <summary>
        /// Incremented on each category selection; a names callback applies its results only if its
        /// captured number is still the latest.
        /// </summary>
        private int namesLoadVersion;
        public PerfCounterConfigController Controller { get; private set; }

        public PerfCounterConfigForm(PerformanceCounterConfiguration counter)
        {
            InitializeComponent();

            // Uses the Visual Studio shell font, or the system icon title font when the shell
            // returns none.
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
            
            this.IsNew = counter == null;
            this.Controller = new PerfCounterConfigController(counter);
        }

        private void EnableOKButton()
        {
            // Both the typed or selected category and counter name must be non-blank after
            // trimming before OK is enabled.
            this.okButton.Enabled = this.counterCategoryComboBox.Text.Trim().Length > 0 &&
                this.counterNameComboBox.Text.Trim().Length > 0;
        }

        private void PerfCounterForm_Load(object sender, EventArgs e)
        {
            if (!this.IsNew)
            {
                // An existing counter keeps its category and name; only the sample rate is
                // editable.
                this.counterCategoryComboBox.Enabled = this.counterNameComboBox.Enabled = false;

                var counter = this.Controller.Model.Counter;

                // A specifier such as \Processor\% Processor Time splits into "Processor" and "%
                // Processor Time", because the leading backslash yields an empty entry that is
                // removed.
                var specifierParts = counter.CounterSpecifier.Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
                if (specifierParts.Length > 0)
                {
                    this.counterCategoryComboBox.Text = specifierParts[0];
                    if (specifierParts.Length > 1)
                        this.counterNameComboBox.Text = specifierParts[1];
                }

                // The unit is picked by magnitude and the value is truncated, so a 90-second rate
                // lands in the minutes branch and TotalMinutes 1.5 becomes 1 minute.
                if (counter.SampleRate < TimeSpan.FromMinutes(1))
                {
                    this.sampleRateNumericUpDown.Value = (int)counter.SampleRate.TotalSeconds;
                    this.sampleRateComboBox.SelectedIndex = 0;
                }
                else if (counter.SampleRate < TimeSpan.FromHours(1))
                {
                    this.sampleRateNumericUpDown.Value = (int)counter.SampleRate.TotalMinutes;
                    this.sampleRateComboBox.SelectedIndex = 1;
                }
                else
                {
                    this.sampleRateNumericUpDown.Value = (int)counter.SampleRate.TotalHours;
                    this.sampleRateComboBox.SelectedIndex = 2;
                }
            }
            else
            {
                // New counters start in the first unit, which the OK handler reads as seconds.
                this.sampleRateComboBox.SelectedIndex = 0;

                this.Cursor = Cursors.WaitCursor;
                this.Controller.LoadCategories(exc =>
                    {
                        // The form may have been closed before the load completed, so its controls
                        // are left alone.
                        if (this.IsDisposed)
                            return;

                        this.Cursor = Cursors.Default;
                        if (exc == null && this.Controller.Model.Categories != null)
                        {
                            // Each item is a tuple whose Item1 is shown and Item2 is the value,
                            // matching the combo box display and value members.
                            this.counterCategoryComboBox.Items.AddRange(
                                this.Controller.Model.Categories.Select(
                                    x => new Tuple<string, PerformanceCounterCategory>(x.CategoryName, x))
                                    .ToArray());
                        }
                    });
            }
            this.EnableOKButton();
        }

        private void counterCategoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit mode has no category list to react to, and a cleared selection has no category
            // to load.
            if (!this.IsNew || this.counterCategoryComboBox.SelectedItem == null)
                return;

            var category = ((Tuple<string, PerformanceCounterCategory>)this.counterCategoryComboBox.SelectedItem).Item2;

            this.counterNameComboBox.Items.Clear();

            this.Cursor = Cursors.WaitCursor;
            var loadVersion = ++this.namesLoadVersion;
            this.Controller.LoadNames(category, exc =>
            {
                // Stale results from an earlier category selection are dropped so they cannot mix
                // into the current list.
                if (this.IsDisposed || loadVersion != this.namesLoadVersion)
                    return;

                this.Cursor = Cursors.Default;
                if (exc == null && this.Controller.Model.Counters != null)
                {
                    this.counterNameComboBox.Items.AddRange(
                        this.Controller.Model.Counters.Select(
                            x => new Tuple<string, PerformanceCounter>(x.CounterName, x))
                            .ToArray());
                }
            });
        }

        private void counterNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }

        private void counterCategoryComboBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }

        private void counterNameComboBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var counter = this.Controller.Model.Counter;
            // Rebuilds the specifier as \Category\Name from the trimmed combo box text, which may
            // be typed rather than picked from the list.
            counter.CounterSpecifier = @"\" + this.counterCategoryComboBox.Text.Trim() + @"\" + this.counterNameComboBox.Text.Trim();
            // Index 0 means seconds, 1 minutes, and anything else hours; the numeric value is cast
            // to a whole number first.
            counter.SampleRate = this.sampleRateComboBox.SelectedIndex == 0 ? TimeSpan.FromSeconds((int)this.sampleRateNumericUpDown.Value) :
                this.sampleRateComboBox.SelectedIndex == 1 ? TimeSpan.FromMinutes((int)this.sampleRateNumericUpDown.Value) :
                TimeSpan.FromHours((int)this.sampleRateNumericUpDown.Value);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
