/*
 * Reads and handles the Windows shell drag-and-drop formats whose clipboard names are kept as
 * constants here. EnumDescriptors walks a file group descriptor block, and CreateDescriptor turns
 * each fixed-size native record into a FileDescriptor. The other extension methods wrap the native
 * pieces used during a drop: they open a storage medium as an IStream, resolve a child shell item,
 * read a drop-effect value, and find the shell folder the dragged items come from. GetAsync
 * reaches the COM data object behind a Windows Forms IDataObject by reflection, so IsAsync can ask
 * whether the source supports asynchronous transfer.
 */
namespace TalraRo.CloudXplorer.Common.DragDrop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows.Forms;
    using NativeInterfaces;

    public static class DragDropHelper
    {
        public const string CFSTR_SHELLIDLIST = "Shell IDList Array";
        public const string CFSTR_FILEDESCRIPTOR = "FileGroupDescriptor";
        public const string CFSTR_FILEDESCRIPTORW = "FileGroupDescriptorW";
        public const string CFSTR_FILECONTENTS = "FileContents";

        /// <summary>
        /// Reads a 32-bit record count followed by that many FILEDESCRIPTOR-sized blocks. It is
        /// lazy, so nothing is read until enumeration starts. Disposing the reader at the end also
        /// closes the given stream.
        /// </summary>
        public static IEnumerable<FileDescriptor> EnumDescriptors(MemoryStream stream)
        {
            using (var reader = new BinaryReader(stream))
            {
                var count = reader.ReadUInt32();
                for (var i = 0; i < count; i++)
                {
                    // A short read at the end of the stream yields a smaller array than the struct
                    // size.
                    var data = reader.ReadBytes(Marshal.SizeOf(typeof(NativeMethods.FILEDESCRIPTOR)));
                    yield return CreateDescriptor(data);
                }
            }
        }

        private static FileDescriptor CreateDescriptor(byte[] data)
        {
            // Pins the array so its address stays fixed while the struct is marshalled out of it.
            var gchandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                var stru = (NativeMethods.FILEDESCRIPTOR)Marshal.PtrToStructure(gchandle.AddrOfPinnedObject(), typeof(NativeMethods.FILEDESCRIPTOR));
                var descriptor = new FileDescriptor
                                     {
                                         FileName = stru.cFileName,
                                         FileAttributes = (FileAttributes)stru.dwFileAttributes
                                     };
                // Each optional field is filled only when its flag bit in dwFlags is set and is
                // left null or zero otherwise. For example, with high 1 and low 16 the size is (1
                // << 32) | 16 = 4294967312.
                if ((stru.dwFlags & 0x40u) != 0)
                {
                    descriptor.Size = ((long)stru.nFileSizeHigh << 32) | stru.nFileSizeLow;
                }

                if ((stru.dwFlags & 0x10u) != 0)
                {
                    // Casting each half to uint before combining stops sign extension. A low part
                    // of -1 as int would otherwise set all 64 bits and wipe the high part, whereas
                    // as uint it stays 4294967295.
                    descriptor.LastAccessTime =
                        DateTime.FromFileTimeUtc(((long)(uint)stru.ftLastAccessTime.dwHighDateTime << 32)
                                                    | (uint)stru.ftLastAccessTime.dwLowDateTime);
                }

                if ((stru.dwFlags & 0x08u) != 0)
                {
                    descriptor.CreationTime = DateTime.FromFileTimeUtc(
                        ((long)(uint)stru.ftCreationTime.dwHighDateTime << 32) | (uint)stru.ftCreationTime.dwLowDateTime);
                }

                if ((stru.dwFlags & 0x20u) != 0)
                {
                    descriptor.LastWriteTime =
                        DateTime.FromFileTimeUtc(((long)(uint)stru.ftLastWriteTime.dwHighDateTime << 32)
                                                    | (uint)stru.ftLastWriteTime.dwLowDateTime);
                }

                return descriptor;
            }
            finally
            {
                gchandle.Free();
            }
        }

        public static IStream GetStream(this STGMEDIUM medium)
        {
            // With an HGLOBAL the stream is built over the memory with delete-on-release false.
            // The caller's medium keeps ownership and must still be released through
            // ReleaseStgMedium.
            if (medium.tymed == TYMED.TYMED_HGLOBAL)
            {
                IStream stream1;
                NativeMethods.CreateStreamOnHGlobal(medium.unionmember, false, out stream1);
                return stream1;
            }
            else
            {
                // For any other medium type, unionmember is taken as an interface pointer to a
                // stream.
                return (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
            }
        }
        
        public static void ReleaseStgMedium(ref STGMEDIUM medium)
        {
            NativeMethods.ReleaseStgMedium(ref medium);
        }

        public static IShellItem CreateShellItemFromRelativeName(this IShellItem parent, string relativeName)
        {
            IShellItem newItem;
            // Any nonzero HRESULT, such as a name that does not exist under the parent, gives
            // null.
            if (NativeMethods.SHCreateItemFromRelativeName(parent, relativeName, IntPtr.Zero, typeof(IShellItem).GUID, out newItem) != 0)
            {
                return null;
            }

            return newItem;
        }

        /// <summary>
        /// The format's data may be a boxed int or DragDropEffects, or a MemoryStream with at least
        /// 4 bytes. The stream case reads a little-endian Int32 from its current position. Anything
        /// else gives None.
        /// </summary>
        public static DragDropEffects GetDragDropEffect(this System.Windows.Forms.IDataObject dataObj, string format)
        {
            if (dataObj.GetDataPresent(format))
            {
                var data = dataObj.GetData(format, false);
                if (data != null)
                {
                    if (data is int || data is DragDropEffects)
                    {
                        return (DragDropEffects)data;
                    }

                    var stream = data as MemoryStream;
                    if ((stream != null) && stream.Length >= 4)
                    {
                        var reader = new BinaryReader(stream);
                        return (DragDropEffects)reader.ReadInt32();
                    }                
                }                
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Returns the parent of the first item in the dropped shell item array, taken as the
        /// folder the operation started from. It gives null when the array cannot be built or is
        /// empty.
        /// </summary>
        public static IShellItem GetOperationSource(this System.Runtime.InteropServices.ComTypes.IDataObject dataObj)
        {
            IntPtr ppv;
            if (NativeMethods.SHCreateShellItemArrayFromDataObject(dataObj, typeof(IShellItemArray).GUID, out ppv) == 0)
            {
                var array = (IShellItemArray)Marshal.GetObjectForIUnknown(ppv);
                try
                {
                    int count;
                    array.GetCount(out count);
                    if (count > 0)
                    {
                        IShellItem item;
                        array.GetItemAt(0, out item);
                        if (item != null)
                        {
                            try
                            {
                                IShellItem parent;
                                item.GetParent(out parent);
                                return parent;
                            }
                            finally
                            {
                                // The item is released only after its parent has been obtained.
                                // The caller owns the returned parent.
                                Marshal.ReleaseComObject(item);
                            }
                        }
                    }
                }
                finally
                {
                    Marshal.ReleaseComObject(array);
                    // Both the runtime wrapper and the raw pointer returned by the native call are
                    // released.
                    Marshal.Release(ppv);
                }
            }

            return null;
        }

        /// <summary>
        /// Reflects on the Windows Forms data object's private innerData field and that object's
        /// OleDataObject property to reach the underlying COM data object. It returns null if any
        /// step is missing or the object does not implement IAsyncOperation.
        /// </summary>
        public static IAsyncOperation GetAsync(this System.Windows.Forms.IDataObject dataObj)
        {
            var innerData = dataObj.GetType().GetField("innerData", BindingFlags.Instance | BindingFlags.NonPublic);
            if (innerData != null)
            {
                var innerValue = innerData.GetValue(dataObj);
                if (innerValue != null)
                {
                    var dataObj1 = innerValue.GetType().GetProperty("OleDataObject", BindingFlags.Instance | BindingFlags.Public);
                    if (dataObj1 != null)
                    {
                        var data = dataObj1.GetValue(innerValue, null) as System.Runtime.InteropServices.ComTypes.IDataObject;
                        if (data != null)
                        {                            
                            return data as IAsyncOperation;
                        }
                    }
                }
            }

            return null;
        }

        public static bool IsAsync(this System.Windows.Forms.IDataObject dataObj)
        {
            var async = GetAsync(dataObj);
            if (async != null)
            {
                int mode;
                async.GetAsyncMode(out mode);
                // A nonzero mode means the source supports asynchronous extraction.
                return mode != 0;
            }

            return false;
        }
    }
}
