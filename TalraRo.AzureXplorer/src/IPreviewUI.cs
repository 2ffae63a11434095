/*
 * Preview control contract: LoadAsync reports through exactly one of the two callbacks.
 */
using System;

namespace TalraRo.AzureXplorer
{
    internal interface IPreviewUI : IDisposable
    {
        string FilePath { get; }
        void LoadAsync(string filePath, Action<Exception> errorCallback, Action successCallback);
        void Reset();
    }
}
