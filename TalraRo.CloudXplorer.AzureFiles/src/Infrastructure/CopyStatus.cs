/*
 * Lists the states of a copy operation: none, pending, success, aborted or failed.
 */
using System;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public enum CopyStatus
    {
        None,
        Pending,
        Success,
        Aborted,
        Failed
    }
}
