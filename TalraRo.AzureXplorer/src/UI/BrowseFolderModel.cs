/*
 * Holds one untyped object in a read-write Target property, with no other logic.
 */
using System.Reflection;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.UI {
	[Obfuscation(Feature = "properties renaming")]
	class BrowseFolderModel {

		object _target;
		public object Target {
			get {
				return _target;
			}
			set {
				_target = value;
			}
		}
	}
}
