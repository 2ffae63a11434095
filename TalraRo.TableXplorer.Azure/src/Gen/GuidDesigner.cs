/*
 * Edits the sequential flag of a GUID generator's parameters through one check box: _Loading
 * copies the stored IsSequential value into the box, and each toggle calls the base NotifyChanged,
 * while the _NotifyChanged override writes the box state back. Both methods cast Parameters with
 * As<GuidGeneratorParameters>.
 */
using System;
using System.Windows.Forms;

using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.Gen
{
    internal partial class GuidDesigner : BaseDesigner
    {
        #region Constructors and Duplication

        public GuidDesigner(GeneratorParameters @params)
            : base(@params)
        {
            InitializeComponent();
        }

        #endregion

        protected override void _NotifyChanged()
        {
            // copy to source
            GuidGeneratorParameters @params = Parameters.As<GuidGeneratorParameters>();
            @params.IsSequential = sequentialCheckBox.Checked;
        }

        private void sequentialCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        protected override void _Loading()
        {
            GuidGeneratorParameters @params = Parameters.As<GuidGeneratorParameters>();
            sequentialCheckBox.Checked = @params.IsSequential;
        }
    }
}
