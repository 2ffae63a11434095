/*
 * A designer that hands its generator parameters to the base class, builds its resource-driven
 * layout, and overrides the loading and change hooks with no added behaviour.
 */
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.SimpleDB.Gen {
	 internal partial class BooleanDesigner : BaseDesigner {
		 public BooleanDesigner( GeneratorParameters @params ) : base( @params ) {
			 InitializeComponent();
		 }

		 protected override void _Loading() {
		 }

		 protected override void _NotifyChanged() {
		 }
	 }
}
