/*
 * Supplies the S3 manager's extra list columns, turns a virtual-hosted S3 URL into a storage
 * account plus a bucket-prefixed path, and gives an item's full name as its plain name.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3
{
    public partial class S3StorageManager : IStorageManager
    {
        /// <summary>
        /// Static, so every manager instance shares these header objects.
        /// </summary>
        private static readonly ColumnHeader[] CustomColumns =
        {
            new ColumnHeader
            {
                Width = 50,
                Name = "StorageClass",
                TextAlign = HorizontalAlignment.Right,
                Text = Properties.Resources.ColumnStorageClass
            },
            new ColumnHeader
            {
                Width = 75,
                Name = "Owner",
                TextAlign = HorizontalAlignment.Right,
                Text = Properties.Resources.ColumnOwner
            }
        };

        public IStorageAccount ParseUri(string value, out string path)
        {
            Uri uri;

            if ((Uri.TryCreate(value, UriKind.Absolute, out uri)) &&
                (uri.Host.EndsWith(".s3.amazonaws.com", StringComparison.OrdinalIgnoreCase)))
            {
                // Only the first host label is used as the bucket name.
                string[] split = uri.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                path = split[0] + "/" + uri.PathAndQuery.TrimStart('/');

                return new StorageAccount(new S3StorageAccountInfo(split[0]),
                    StorageAccountType.AmazonS3);
            }

            // Relative or non-S3 input yields a null account and null path, so callers must check
            // the return.
            path = null;
            return null;
        }

        public string GetFullName(ICloudItem item)
        {
            return item.Name;
        }
    }
}
