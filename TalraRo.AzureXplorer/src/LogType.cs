/*
 * Lists the log sources that can be chosen, with None for no selection.
 */
namespace TalraRo.AzureXplorer
{
    internal enum LogType
    {
        None,
        AzureLog,
        DiagnosticInfrastructureLog,
        WindowsEventsLog
    }
}
