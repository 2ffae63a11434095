/*
 * Builds a string key for a cloud item from its account name, its account type and the URI its
 * type's storage manager reports, so equal inputs give equal keys.
 */
using System;
using System.Linq;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Caching
{
    public static class CacheHelper
    {
        public static string GetCacheKey(ICloudItem item)
        {
            if (item == null)
            {
                return null;
            }

            try
            {
                // Each part is Base64 of its UTF-8 bytes, and Base64 output never contains '$', so
                // the separator cannot collide; OfType drops a null account name, while a null URI
                // becomes an empty part.
                var parts = new[]
                {
                    item.StorageAccount.AccountInfo.AccountName,
                    item.StorageAccount.Type.ToString(),
                    IoC
                        .Resolve<IStorageManager>(item.StorageAccount.Type)
                        .GetUri(item) ?? string.Empty
                }
                    .OfType<string>()
                    .Select(
                        p => Convert.ToBase64String(Encoding.UTF8.GetBytes(p)))
                    .ToArray();
                return string.Join("$", parts);
            }
            catch (Exception)
            {
                // Any exception while reading the item or resolving its manager gives null, the
                // same as a null item.
                return null;
            }
        }
    }
}
