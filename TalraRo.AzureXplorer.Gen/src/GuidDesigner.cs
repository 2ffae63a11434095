/*
 * Edits a GUID generator's single IsSequential option through one check box. _Loading copies the
 * stored flag into the box, and _NotifyChanged writes the box's state back into the parameters.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen
{
    internal partial class GuidDesigner : BaseDesigner
    {
        public GuidDesigner(GeneratorParameters @params)
            : base(@params)
        {
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            var parameters = Parameters.As<GuidGeneratorParameters>();
            parameters.IsSequential = sequentialCheckBox.Checked;
        }


        private void sequentialCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        protected override void _Loading()
        {
            var parameters = Parameters.As<GuidGeneratorParameters>();
            // Setting Checked raises CheckedChanged when the value differs, so NotifyChanged can
            // run during loading.
            sequentialCheckBox.Checked = parameters.IsSequential;
        }
    }
}
