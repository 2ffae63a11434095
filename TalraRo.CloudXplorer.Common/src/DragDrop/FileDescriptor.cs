namespace TalraRo.CloudXplorer.Common.DragDrop
{
    using System;
    using System.IO;

    /// <summary>
    /// Dragged file's metadata; times stay null when the source did not supply them.
    /// </summary>
    public struct FileDescriptor
    {
        public long Size { get; set; }
        
        public string FileName { get; set; }

        /// <summary>
        /// The last segment of FileName, the path relative to the drop: "file.txt" for "folder\file.txt".
        /// </summary>
        public string Name => FileName?.Substring(FileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        public FileAttributes FileAttributes { get; set; }

        public DateTime? CreationTime { get; set; }

        public DateTime? LastAccessTime { get; set; }

        public DateTime? LastWriteTime { get; set; }
    }
}
