using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer
{
    /// <summary>
    /// This interface is used to access the IDropTargetHelper object.
    /// </summary>
    [ComImport]
    [ComVisible(true)]
    [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDropTargetHelper
    {
        /// <summary>
        /// This method is called when the user drags an object into a window. This method is used to show the drag or
        /// move icon while the user is dragging over a drop target.
        /// </summary>
        /// <param name="hwndTarget">
        /// Window handle to the drop target window.
        /// </param>
        /// <param name="dataObject">
        /// Points to the IDataObject interface of the object being dragged.
        /// </param>
        /// <param name="pt">
        /// Contains the current mouse coordinates in screen coordinates
        /// </param>
        /// <param name="effect">
        /// Value indicating what the current drop effect is. This is retrieved from the DragEnter method.
        /// Just pass this along and everything will be fine.
        /// </param>
        /// <returns>HRESULT</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint DragEnter(
            [In] IntPtr hwndTarget, [In] [MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject,
            [In] ref NativeMethods.Win32Point pt, [In] int effect);

        /// <summary>
        /// This method removes the drag image drawn by the DragEnter and DragOver method. It retains the last image that was
        /// drawn though since we are not notifying it that the dragging is over. 
        /// </summary>
        /// <returns>HRESULT</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint DragLeave();

        /// <summary>
        /// This method positions the drag image as the user moves the mouse during a drag operation.
        /// </summary>
        /// <param name="pt">
        /// Contains the current mouse coordinates in screen coordinates
        /// </param>
        /// <param name="effect">
        /// Points to a variable that contains a value indicating what the current drop effect is.
        /// This is retrieved from the DragEnter method. Just pass this along and everything will be fine.
        /// </param>
        /// <returns>HRESULT</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint DragOver([In] ref NativeMethods.Win32Point pt, [In] int effect);

        /// <summary>
        /// This method is called if the user decides to drop the item in a drag and drop manner (instead of cut and paste).
        /// This method retains the last image that was drawn.
        /// </summary>
        /// <param name="dataObject">
        /// Points to the IDataObject interface of the object being dragged.
        /// </param>
        /// <param name="pt">
        /// Contains the current mouse coordinates in screen coordinates.
        /// </param>
        /// <param name="effect">
        /// Points to a variable that contains a value indicating what the beginning drop effect is.
        /// This is retrieved from the DragEnter method.
        /// </param>
        /// <returns>HRESULT</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Drop([In] [MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, [In] ref NativeMethods.Win32Point pt, [In] int effect);

        /// <summary>
        /// This method is used to show the drag image window.
        /// </summary>
        /// <param name="show">
        /// Specifies whether the drag image should be shown. If this parameter is TRUE, the drag image is shown.
        /// If this parameter is FALSE, the drag image is hidden.
        /// </param>
        /// <returns>HRESULT</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Show([In] bool show);
    }
}
