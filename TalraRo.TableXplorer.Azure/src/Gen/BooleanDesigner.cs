using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen
{
    /// <summary>
    /// Empty Designer
    /// </summary>
    internal partial class BooleanDesigner : BaseDesigner
    {
        public BooleanDesigner(GeneratorParameters @params)
            : base(@params)
        {
            InitializeComponent();
        }

        /// <summary>
        /// This panel has no controls, so there is nothing to load or write back.
        /// </summary>
        protected override void _Loading()
        {
        }

        protected override void _NotifyChanged()
        {
        }
    }
}
