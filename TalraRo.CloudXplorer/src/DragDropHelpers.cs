using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace TalraRo.CloudXplorer
{
    /// <summary>
    /// Key states passed to IStorageManager.GetDragDropEffects when no drag is under way.
    /// </summary>
    internal static class DragDropModifier
    {
        public const int None = 0;
    }

    /// <summary>
    /// A data object that is filled with the pairs a storage manager returns from Drag.
    /// </summary>
    internal class DataObjectEnvelope : DataObject
    {
        public DataObjectEnvelope(IDataObject inner)
            : base(inner)
        {
        }

        public void SetDataEx(string format, object value)
        {
            this.SetData(format, false, value);
        }
    }

    /// <summary>
    /// Holds the dragged or copied items and renders the file drop list only when a reader asks
    /// for it: the items are then downloaded into HDropTarget, the folder the list points into.
    /// </summary>
    internal class DeferredDataObject : DataObject
    {
        private bool rendered;

        public bool IsAsynchronous { get; set; }

        public bool IsClipboard { get; set; }

        public string HDropTarget { get; set; }

        public override object GetData(string format, bool autoConvert)
        {
            if (format == DataFormats.FileDrop && !this.rendered && !string.IsNullOrEmpty(this.HDropTarget))
            {
                this.rendered = true;
                var items = base.GetData(typeof(ICloudItem[]).ToString(), false) as ICloudItem[];
                if (items != null && items.Length > 0)
                {
                    Directory.CreateDirectory(this.HDropTarget);
                    var handle = ApplicationHelper.HandleRef;
                    Task.Run(() => IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type)
                        .DownloadAsync(handle, items, this.HDropTarget, default(DownloadBehavior), null)).Wait();
                }
            }

            return base.GetData(format, autoConvert);
        }
    }

    /// <summary>
    /// Shows the shell's drag image over the program's windows through the system drag-drop
    /// helper; where the helper cannot be created, the calls do nothing.
    /// </summary>
    internal static class DropTargetHelper
    {
        private static readonly Lazy<IDropTargetHelper> Helper = new Lazy<IDropTargetHelper>(() =>
        {
            try
            {
                return (IDropTargetHelper)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4657278A-411B-11D2-839A-00C04FD918D0")));
            }
            catch (Exception)
            {
                return null;
            }
        });

        public static void DragEnter(Control target, IDataObject data, Point pt, DragDropEffects effect)
        {
            var helper = Helper.Value;
            var comData = data as ComIDataObject;
            if (helper != null && comData != null)
            {
                var wp = ToWin32(pt);
                helper.DragEnter(target.Handle, comData, ref wp, (int)effect);
            }
        }

        public static void DragOver(Control target, Point pt, DragDropEffects effect)
        {
            var helper = Helper.Value;
            if (helper != null)
            {
                var wp = ToWin32(pt);
                helper.DragOver(ref wp, (int)effect);
            }
        }

        /// <summary>
        /// The drop description ("Copy {0} item(s) to {1}") is shown by the shell only through a
        /// DropDescription on a shell data object, which these drags do not carry: the image moves
        /// as without one.
        /// </summary>
        public static void DragOver(Control target, Point pt, DragDropEffects effect, string description, string insert)
        {
            DragOver(target, pt, effect);
        }

        public static void DragLeave(Control target)
        {
            Helper.Value?.DragLeave();
        }

        public static void Drop(IDataObject data, Point pt, DragDropEffects effect)
        {
            var helper = Helper.Value;
            var comData = data as ComIDataObject;
            if (helper != null && comData != null)
            {
                var wp = ToWin32(pt);
                helper.Drop(comData, ref wp, (int)effect);
            }
        }

        private static NativeMethods.Win32Point ToWin32(Point pt)
        {
            return new NativeMethods.Win32Point { x = pt.X, y = pt.Y };
        }
    }

    /// <summary>
    /// Starts a drag of the pairs a storage manager returns from Drag, with the shell's drag image
    /// where the system helper exists.
    /// </summary>
    internal static class DragSourceHelper
    {
        public static DragDropEffects DoDragDrop(Control source, Point cursorOffset, DragDropEffects allowedEffects, string dataPath, object value)
        {
            var data = new DataObjectEnvelope(new DeferredDataObject { IsAsynchronous = true, IsClipboard = false, HDropTarget = dataPath });
            foreach (var pair in (IEnumerable<KeyValuePair<string, object>>)value)
            {
                data.SetDataEx(pair.Key, pair.Value);
            }

            try
            {
                var helper = (IDragSourceHelper)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4657278A-411B-11D2-839A-00C04FD918D0")));
                var pt = new NativeMethods.Win32Point { x = cursorOffset.X, y = cursorOffset.Y };
                helper.InitializeFromWindow(source.Handle, ref pt, data);
            }
            catch (Exception)
            {
                // No system drag image: the drag goes on without one.
            }

            return source.DoDragDrop(data, allowedEffects);
        }
    }
}
