/*
 * Creates a new PreferencesModel and exposes it; the controller holds no other state.
 */
using TalraRo.CloudXplorer.Favorites;

namespace TalraRo.CloudXplorer.UI {
    internal class PreferencesController {
        public PreferencesModel Model { get; private set; }

        public PreferencesController() {
            this.Model = new PreferencesModel();
        }
    }
}
