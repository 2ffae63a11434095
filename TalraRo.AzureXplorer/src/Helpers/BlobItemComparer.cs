/*
 * Orders blob listing items so that directories always come before blobs. Two directories compare
 * by name only: descending for NameDescending, ascending otherwise. Two blobs compare by the
 * chosen SortType, using name, last-modified time, length, blob type or shell type name. Name
 * comparisons ignore case under the current culture. The non-generic Compare casts both arguments
 * to IBlobItem and delegates to the generic overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.Helpers {
    
	internal class BlobItemComparer : IComparer, IComparer<IBlobItem> {

		/// <summary>
		/// The parameterless constructor leaves this at the enum's default value; any value the
		/// switches don't handle falls back to ascending name order.
		/// </summary>
		private SortType SortType;

		public BlobItemComparer() {
		}

		public BlobItemComparer(SortType sortType) {
			SortType = sortType;
		}

        public int Compare(object x, object y) {
            return Compare((IBlobItem)x, (IBlobItem)y);
        }	

		public int Compare(IBlobItem x, IBlobItem y) {
		
			// A directory against a blob returns -1, so directory "b" sorts before blob "a".
			if (x is BlobDirectory) {
				if (!(y is BlobDirectory)) {
					return -1;
				}
				else {
					switch (SortType) {
						case SortType.NameDescending:
							return string.Compare(y.Name, x.Name, StringComparison.CurrentCultureIgnoreCase);	
						default:
							return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
					}
				}			
			}			
				
			// This is reached only when x is a blob, so a directory y still sorts first.
			if (y is BlobDirectory) {
				return 1;
			}

			Blob blob1 = (Blob)x;
			Blob blob2 = (Blob)y;
						
			switch (SortType) {

			    case SortType.NameDescending:
			        return string.Compare(y.Name, x.Name, StringComparison.CurrentCultureIgnoreCase);

			    case SortType.DateAscending:
			        return DateTime.Compare(blob1.Properties.LastModifiedUtc, blob2.Properties.LastModifiedUtc);

			    case SortType.DateDescending:
			        return DateTime.Compare(blob2.Properties.LastModifiedUtc, blob1.Properties.LastModifiedUtc);

			    case SortType.SizeAscending: {
			        long sizeResult = blob1.Properties.Length;
			        return sizeResult.CompareTo(blob2.Properties.Length);
                }

			    case SortType.SizeDescending:
			        return blob2.Properties.Length.CompareTo(blob1.Properties.Length);

			    case SortType.AttributesAscending: {
                    int r = (int) blob1.Properties.BlobType;
                    return r.CompareTo((int)blob2.Properties.BlobType); 
                }

			    case SortType.AttributesDescending:
			        return ((int) blob2.Properties.BlobType).CompareTo((int)blob1.Properties.BlobType);

			    case SortType.TypeAscending:  
			    case SortType.TypeDescending: {

			        // Shell info cached in Tag is used when present, otherwise it is looked up; a
			        // null result breaks out to the name fallback.
			        ShellInfo tag1 = blob1.Tag as ShellInfo;
			        ShellInfo tag2 = blob2.Tag as ShellInfo;

			        if (tag1 == null) {
			            tag1 = BlobHelper.GetShellInfo(blob1, null, false);
			            if (tag1 == null) {
			                break;
			            }
			        }

			        if (tag2 == null) {
			            tag2 = BlobHelper.GetShellInfo(blob2, null, false);
			            if (tag2 == null) {
			                break;
			            }
			        }


			        if (SortType == SortType.TypeAscending) {						
			            return string.Compare(tag1.TypeName, tag2.TypeName, true);						
			        }
			        return string.Compare(tag2.TypeName, tag1.TypeName, true);
			    }
			}

			// This covers unhandled sort types and type sorts that lack shell info.
			return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
