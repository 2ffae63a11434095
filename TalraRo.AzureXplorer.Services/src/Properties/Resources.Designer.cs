namespace TalraRo.AzureXplorer.Services.Properties {
    using System;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("TalraRo.AzureXplorer.Services.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Error_CertificateNotFoundOrInvalid {
            get { return ResourceManager.GetString("Error_CertificateNotFoundOrInvalid", resourceCulture); }
        }

        internal static string Error_ConnectionLost {
            get { return ResourceManager.GetString("Error_ConnectionLost", resourceCulture); }
        }

        internal static string Error_DataIncomplete {
            get { return ResourceManager.GetString("Error_DataIncomplete", resourceCulture); }
        }

        internal static string Error_IntegrityCheckFailed {
            get { return ResourceManager.GetString("Error_IntegrityCheckFailed", resourceCulture); }
        }

        internal static string Error_InvalidAccountKey {
            get { return ResourceManager.GetString("Error_InvalidAccountKey", resourceCulture); }
        }

        internal static string Error_InvalidResponse {
            get { return ResourceManager.GetString("Error_InvalidResponse", resourceCulture); }
        }

        internal static string Error_InvalidTableName {
            get { return ResourceManager.GetString("Error_InvalidTableName", resourceCulture); }
        }

        internal static string Error_Timeout {
            get { return ResourceManager.GetString("Error_Timeout", resourceCulture); }
        }

        /// <summary>
        ///   Takes the failure's message as {0}.
        /// </summary>
        internal static string Error_UnknownFailure {
            get { return ResourceManager.GetString("Error_UnknownFailure", resourceCulture); }
        }
    }
}
