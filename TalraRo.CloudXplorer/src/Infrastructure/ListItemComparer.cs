/*
 * Orders cloud items for a list view. Containers and folders always come before other items. Other
 * items sort by name, size, last-modified time or shell type name, and column indexes from 4 up
 * are passed to the storage manager for the account type. Names compare in natural order or, when
 * SortAlphabetically is set, by culture and case-insensitively.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using StringComparison = System.StringComparison;

namespace TalraRo.CloudXplorer.Infrastructure
{
    internal class ListItemComparer : IComparer, IComparer<ICloudItem>
    {
        /// <summary>
        /// Column 0 is name, 1 size, 2 last modified and 3 type. Indexes of 4 and above belong to
        /// the account's storage manager.
        /// </summary>
        public int SortIndex { get; private set; }
        public bool SortDescending { get; private set; }
        public bool SortAlphabetically { get; private set; }

        /// <summary>
        /// Leaves column 0, ascending, natural order.
        /// </summary>
        public ListItemComparer()
        {
        }

        public ListItemComparer(int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            SortIndex = sortIndex;
            SortDescending = sortDescending;
            SortAlphabetically = sortAlphabetically;
        }

        public int Compare(object x, object y)
        {
            // Arguments that are not ICloudItem throw InvalidCastException at the cast.
            return Compare((ICloudItem)x, (ICloudItem)y);
        }

        public int Compare(ICloudItem x, ICloudItem y)
        {
            // A folder or container sorts before any non-folder y, whatever the column or
            // direction.
            if (x is ICloudContainerItem || x is ICloudFolderItem)
            {
                if (!(y is ICloudContainerItem) && !(y is ICloudFolderItem))
                    return -1;

                // Two folders compare only by name. SortDescending applies only for column 0, so
                // other columns order folders by name ascending.
                switch (SortIndex)
                {
                    case 0:
                        if (SortDescending)
                            if (!SortAlphabetically)
                                return NativeMethods.StrCmpLogicalW(y.Name, x.Name);
                            else
                                return string.Compare(y.Name, x.Name, StringComparison.CurrentCultureIgnoreCase);
                        else
                        {
                            if (!SortAlphabetically)
                                return NativeMethods.StrCmpLogicalW(x.Name, y.Name);
                            else
                                return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                        }
                    default:
                        if (!SortAlphabetically)
                            return NativeMethods.StrCmpLogicalW(x.Name, y.Name);
                        else
                            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                }
            }

            if (y is ICloudContainerItem || y is ICloudFolderItem)
                return 1;

            // The index is shifted into the manager's own range, so SortIndex 5 becomes its column
            // 1, and the manager is chosen by x's account type.
            if (SortIndex >= 4)
                return IoC.Resolve<IStorageManager>(x.StorageAccount.Type).Sort(x, y, SortIndex - 4, SortDescending, SortAlphabetically);

            switch (SortIndex)
            {
                case 0:
                    if (SortDescending)
                        if (!SortAlphabetically)
                            return NativeMethods.StrCmpLogicalW(y.Name, x.Name);
                        else
                            return string.Compare(y.Name, x.Name, StringComparison.CurrentCultureIgnoreCase);
                    else
                    {
                        if (!SortAlphabetically)
                            return NativeMethods.StrCmpLogicalW(x.Name, y.Name);
                        else
                            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                    }

                case 2:
                    if (SortDescending)
                        return DateTime.Compare(y.LastModifiedUtc.GetValueOrDefault(), x.LastModifiedUtc.GetValueOrDefault());
                    else
                        return DateTime.Compare(x.LastModifiedUtc.GetValueOrDefault(), y.LastModifiedUtc.GetValueOrDefault());
                case 1:
                    if (SortDescending)
                        return (y.Size ?? 0).CompareTo(x.Size ?? 0);
                    else
                        return (x.Size ?? 0).CompareTo(y.Size ?? 0);
                case 3:
                    // The shell type name is cached in Tag so later comparisons skip the lookup. A
                    // failed lookup breaks out to the ascending name compare below, ignoring
                    // SortDescending.
                    if (x.Tag == null)
                    {
                        var shellInfo = ListManager.GetShellInfo(x, false, false, false);
                        if (shellInfo == null || shellInfo.TypeName == null)
                            break;
                        x.Tag = shellInfo.TypeName;
                    }
                    if (y.Tag == null)
                    {
                        var shellInfo = ListManager.GetShellInfo(y, false, false, false);
                        if (shellInfo == null || shellInfo.TypeName == null)
                            break;
                        y.Tag = shellInfo.TypeName;
                    }
                    if (!SortDescending)
                        return string.Compare(x.Tag as string, y.Tag as string, true);
                    else
                        return string.Compare(y.Tag as string, x.Tag as string, true);
            }
            // Also reached for SortIndex values 0 to 3 that have no matching case, such as
            // negative ones.
            if (!SortAlphabetically)
                return NativeMethods.StrCmpLogicalW(x.Name, y.Name);
            else
                return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
