namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Common.Storage;

    /// <summary>
    /// Keeps the open resumable upload sessions by target path, so a failed upload of the same
    /// file resumes where the service stopped receiving.
    /// </summary>
    [Export(typeof(UploadSessionManager))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UploadSessionManager
    {
        private readonly Dictionary<string, UploadSession> sessions = new Dictionary<string, UploadSession>(StringComparer.OrdinalIgnoreCase);

        public UploadSession Get(string targetPath)
        {
            lock (sessions)
            {
                UploadSession session;
                return sessions.TryGetValue(targetPath, out session) ? session : null;
            }
        }

        public void Set(UploadSession session)
        {
            lock (sessions)
            {
                sessions[session.TargetPath] = session;
            }
        }

        public void Remove(UploadSession session)
        {
            lock (sessions)
            {
                sessions.Remove(session.TargetPath);
            }
        }
    }
}
