// Strongly-typed access to the Menus strings (Menus.resx).
namespace TalraRo.CloudXplorer.CloudDrive.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Menus {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Menus() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TalraRo.CloudXplorer.CloudDrive.Properties.Menus", typeof(Menus).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string NewFolder {
            get {
                return ResourceManager.GetString("NewFolder", resourceCulture);
            }
        }

        internal static string Signout {
            get {
                return ResourceManager.GetString("Signout", resourceCulture);
            }
        }

        internal static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
    }
}
