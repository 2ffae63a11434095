// Strongly-typed access to the Error strings (Error.resx).
namespace TalraRo.CloudXplorer.CloudDrive.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Error {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Error() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TalraRo.CloudXplorer.CloudDrive.Properties.Error", typeof(Error).Assembly);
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

        internal static string AuthenticationFailed {
            get {
                return ResourceManager.GetString("AuthenticationFailed", resourceCulture);
            }
        }

        internal static string CannotReadZip {
            get {
                return ResourceManager.GetString("CannotReadZip", resourceCulture);
            }
        }

        internal static string ConnectionLost {
            get {
                return ResourceManager.GetString("ConnectionLost", resourceCulture);
            }
        }

        internal static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }

        internal static string FolderAlreadyExists {
            get {
                return ResourceManager.GetString("FolderAlreadyExists", resourceCulture);
            }
        }

        internal static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
    }
}
