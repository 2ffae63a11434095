// Strongly typed access to the part's strings in Resources.resx (the designer file is not in the tree).
namespace TalraRo.AzureXplorer.Export.Properties {
    using System;

    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TalraRo.AzureXplorer.Export.Properties.Resources", typeof(Resources).Assembly);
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

        /// <summary>
        ///   Looks up a localized string similar to The export was aborted: {0}.
        /// </summary>
        internal static string Aborted {
            get {
                return ResourceManager.GetString("Aborted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To use this feature your trial has expired. Please restart Visual Studio to use TalraRo AzureXplorer..
        /// </summary>
        internal static string Expired {
            get {
                return ResourceManager.GetString("Expired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exporting Data ....
        /// </summary>
        internal static string ExportingData {
            get {
                return ResourceManager.GetString("ExportingData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exporting data rows ({0}) ....
        /// </summary>
        internal static string ExportingDataRows {
            get {
                return ResourceManager.GetString("ExportingDataRows", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finishing ....
        /// </summary>
        internal static string Finishing {
            get {
                return ResourceManager.GetString("Finishing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export successful! {0} entities were exported..
        /// </summary>
        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file already exists. Are you sure you want to overwrite it?.
        /// </summary>
        internal static string SureToOverwrite {
            get {
                return ResourceManager.GetString("SureToOverwrite", resourceCulture);
            }
        }
    }
}
