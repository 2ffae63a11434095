/*
 * Declares COM interop interfaces for the Windows shell's drag-image helper, which supplies the
 * image shown under the cursor during drag and drop.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer
{
    /// <summary>
    /// The Guid is the interface ID. With InterfaceIsIUnknown, the methods follow IUnknown's three
    /// slots in declaration order, so their order must match the native interface.
    /// </summary>
    [ComImport]
    [ComVisible(true)]
    [Guid("DE5BF786-477A-11D2-839D-00C04FD918D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IDragSourceHelper
    {
        void InitializeFromBitmap(
            [In, MarshalAs(UnmanagedType.Struct)] ref NativeMethods.ShDragImage dragImage,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject
        );

        void InitializeFromWindow(
            [In] IntPtr hwnd,
            [In, MarshalAs(UnmanagedType.Struct)] ref NativeMethods.Win32Point pt,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject
        );
    }

    /// <summary>
    /// Declared on its own rather than derived from IDragSourceHelper, because COM interop
    /// interfaces do not inherit vtable slots. The two base methods are repeated first, in the same
    /// order, so SetFlags lands in the third slot.
    /// </summary>
    [ComImport]
    [ComVisible(true)]
    [Guid("83E07D0D-0C5F-4163-BF1A-60B274051E40")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IDragSourceHelper2
    {
        void InitializeFromBitmap(
            [In, MarshalAs(UnmanagedType.Struct)] ref NativeMethods.ShDragImage dragImage,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject
        );

        void InitializeFromWindow(
            [In] IntPtr hwnd,
            [In] ref NativeMethods.Win32Point pt,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject
        );

        void SetFlags(
            [In] int dwFlags
        );
    }
}
