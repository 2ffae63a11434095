// Stand-in for the entry points of Export (019), Gen (020) and Import (021 + 022) while those parts are not built; the csproj drops this file once their projects exist.
using TalraRo.AzureXplorer.Common;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Export
{
    internal static class FileExportManager
    {
        public static void PerformExport(IStorageAccount account, string[] tables, string table) { PendingParts.Tell("Export"); }
    }
}

namespace TalraRo.AzureXplorer.Import
{
    internal static class FileImportManager
    {
        public static void PerformImport(IStorageAccount account, string[] tables, string table) { PendingParts.Tell("File import"); }
    }

    internal static class SqlImportManager
    {
        public static void PerformImport(IStorageAccount account, string table) { PendingParts.Tell("SQL Server import"); }
    }
}

namespace TalraRo.AzureXplorer.Gen
{
    internal static class GenManager
    {
        public static void GenerateData(IStorageAccount account, string table) { PendingParts.Tell("Data generation"); }
    }
}

namespace TalraRo.AzureXplorer
{
    internal static class PendingParts
    {
        public static void Tell(string part)
        {
            VsMessageBox.Show(part + " is not part of this build.");
        }
    }
}
