namespace TalraRo.TableXplorer.SimpleDB.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalraRo.TableXplorer.SimpleDB.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AllDomains { get { return ResourceManager.GetString("AllDomains", resourceCulture); } }
        internal static string AmazonSimpleDB { get { return ResourceManager.GetString("AmazonSimpleDB", resourceCulture); } }
        internal static string AmazonSimpleDBAccount { get { return ResourceManager.GetString("AmazonSimpleDBAccount", resourceCulture); } }
        internal static string BackupAborted { get { return ResourceManager.GetString("BackupAborted", resourceCulture); } }
        internal static string BackupSuccess { get { return ResourceManager.GetString("BackupSuccess", resourceCulture); } }
        internal static string BooleanGeneratorName { get { return ResourceManager.GetString("BooleanGeneratorName", resourceCulture); } }
        internal static string ConstantGeneratorName { get { return ResourceManager.GetString("ConstantGeneratorName", resourceCulture); } }
        internal static string Continue { get { return ResourceManager.GetString("Continue", resourceCulture); } }
        internal static string DateTimeGeneratorName { get { return ResourceManager.GetString("DateTimeGeneratorName", resourceCulture); } }
        internal static string DeletingEntities { get { return ResourceManager.GetString("DeletingEntities", resourceCulture); } }
        internal static string DeletingExistingData { get { return ResourceManager.GetString("DeletingExistingData", resourceCulture); } }
        internal static string DeletingExistingDataRows { get { return ResourceManager.GetString("DeletingExistingDataRows", resourceCulture); } }
        internal static string Domain { get { return ResourceManager.GetString("Domain", resourceCulture); } }

        internal static global::System.Drawing.Icon domain_icon
        {
            get
            {
                object obj = ResourceManager.GetObject("domain_icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string DomainUITitle { get { return ResourceManager.GetString("DomainUITitle", resourceCulture); } }
        internal static string DoubleGeneratorName { get { return ResourceManager.GetString("DoubleGeneratorName", resourceCulture); } }

        internal static global::System.Drawing.Icon error
        {
            get
            {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string EstablishingConnection { get { return ResourceManager.GetString("EstablishingConnection", resourceCulture); } }
        internal static string ExecutingQuery { get { return ResourceManager.GetString("ExecutingQuery", resourceCulture); } }
        internal static string Expired { get { return ResourceManager.GetString("Expired", resourceCulture); } }
        internal static string ExportAborted { get { return ResourceManager.GetString("ExportAborted", resourceCulture); } }
        internal static string ExportingData { get { return ResourceManager.GetString("ExportingData", resourceCulture); } }
        internal static string ExportingDataRows { get { return ResourceManager.GetString("ExportingDataRows", resourceCulture); } }
        internal static string ExportSuccess { get { return ResourceManager.GetString("ExportSuccess", resourceCulture); } }
        internal static string Finishing { get { return ResourceManager.GetString("Finishing", resourceCulture); } }
        internal static string FormattedInt32GeneratorName { get { return ResourceManager.GetString("FormattedInt32GeneratorName", resourceCulture); } }
        internal static string FormattedInt64GeneratorName { get { return ResourceManager.GetString("FormattedInt64GeneratorName", resourceCulture); } }
        internal static string GB { get { return ResourceManager.GetString("GB", resourceCulture); } }
        internal static string GenAborted { get { return ResourceManager.GetString("GenAborted", resourceCulture); } }
        internal static string GeneratingData { get { return ResourceManager.GetString("GeneratingData", resourceCulture); } }
        internal static string GeneratingDataRows { get { return ResourceManager.GetString("GeneratingDataRows", resourceCulture); } }
        internal static string GeneratingPreview { get { return ResourceManager.GetString("GeneratingPreview", resourceCulture); } }
        internal static string GenSuccess { get { return ResourceManager.GetString("GenSuccess", resourceCulture); } }
        internal static string GuidGeneratorName { get { return ResourceManager.GetString("GuidGeneratorName", resourceCulture); } }
        internal static string IdentityGeneratorName { get { return ResourceManager.GetString("IdentityGeneratorName", resourceCulture); } }
        internal static string ImportAborted { get { return ResourceManager.GetString("ImportAborted", resourceCulture); } }
        internal static string ImportingData { get { return ResourceManager.GetString("ImportingData", resourceCulture); } }
        internal static string ImportingDataRows { get { return ResourceManager.GetString("ImportingDataRows", resourceCulture); } }
        internal static string ImportSuccess { get { return ResourceManager.GetString("ImportSuccess", resourceCulture); } }
        internal static string Int32GeneratorName { get { return ResourceManager.GetString("Int32GeneratorName", resourceCulture); } }
        internal static string Int64GeneratorName { get { return ResourceManager.GetString("Int64GeneratorName", resourceCulture); } }
        internal static string ItemName { get { return ResourceManager.GetString("ItemName", resourceCulture); } }
        internal static string KB { get { return ResourceManager.GetString("KB", resourceCulture); } }
        internal static string Loading { get { return ResourceManager.GetString("Loading", resourceCulture); } }
        internal static string LoadingRows { get { return ResourceManager.GetString("LoadingRows", resourceCulture); } }
        internal static string MB { get { return ResourceManager.GetString("MB", resourceCulture); } }
        internal static string NewProperty { get { return ResourceManager.GetString("NewProperty", resourceCulture); } }
        internal static string NoData { get { return ResourceManager.GetString("NoData", resourceCulture); } }
        internal static string ReadingDataRows { get { return ResourceManager.GetString("ReadingDataRows", resourceCulture); } }
        internal static string ReallyDeleteData { get { return ResourceManager.GetString("ReallyDeleteData", resourceCulture); } }
        internal static string ReallyDeleteEntities { get { return ResourceManager.GetString("ReallyDeleteEntities", resourceCulture); } }
        internal static string ReallyOverwriteFile { get { return ResourceManager.GetString("ReallyOverwriteFile", resourceCulture); } }
        internal static string RegexpGeneratorName { get { return ResourceManager.GetString("RegexpGeneratorName", resourceCulture); } }
        internal static string SpecifiedFileDoesNotExist { get { return ResourceManager.GetString("SpecifiedFileDoesNotExist", resourceCulture); } }
        internal static string SqlImportOverviewTemplate { get { return ResourceManager.GetString("SqlImportOverviewTemplate", resourceCulture); } }
        internal static string StringGeneratorName { get { return ResourceManager.GetString("StringGeneratorName", resourceCulture); } }
        internal static string TableStatistics { get { return ResourceManager.GetString("TableStatistics", resourceCulture); } }
        internal static string TableStatisticsPlus { get { return ResourceManager.GetString("TableStatisticsPlus", resourceCulture); } }
        internal static string TableXplorer { get { return ResourceManager.GetString("TableXplorer", resourceCulture); } }
        internal static string TextLinesGeneratorName { get { return ResourceManager.GetString("TextLinesGeneratorName", resourceCulture); } }
        internal static string TextShuffleGeneratorName { get { return ResourceManager.GetString("TextShuffleGeneratorName", resourceCulture); } }
        internal static string TruncateAborted { get { return ResourceManager.GetString("TruncateAborted", resourceCulture); } }
        internal static string TruncateSuccess { get { return ResourceManager.GetString("TruncateSuccess", resourceCulture); } }
        internal static string TruncatingData { get { return ResourceManager.GetString("TruncatingData", resourceCulture); } }
        internal static string TruncatingDataRows { get { return ResourceManager.GetString("TruncatingDataRows", resourceCulture); } }
    }
}
