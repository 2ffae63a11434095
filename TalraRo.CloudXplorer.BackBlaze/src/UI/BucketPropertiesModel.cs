/*
 * Holds the selected buckets and turns them into display strings for the properties form. A single
 * bucket shows its own name, type, URL and access. Several buckets show a count and not-applicable
 * values. The size reads as calculating until CalcLength is set.
 */
using System;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal class BucketPropertiesModel
    {
        #region Properties

        public ICloudItem Parent { get; private set; }

        public B2Bucket[] Items { get; private set; }

        public void SetItems(ICloudItem parent, B2Bucket[] items)
        {
            Parent = parent;
            Items = items;
        }

        public string Name 
        {
            get
            {
                // SetItems must run first. With three buckets this returns Resources.Buckets
                // formatted with 3.
                if (Items.Length == 1)
                    return Items[0].Name;

                return String.Format(Resources.Buckets, Items.Length);
            }
        }

        public string TypeName 
        {
            get
            {
                if (Items.Length == 1)
                    return Resources.Bucket;

                return Resources.NotApplicable;
            }
        }

        public string Url 
        {
            get
            {
                // Expects at least one bucket: with an empty array Items[0] throws
                // IndexOutOfRangeException.
                if (Items.Length > 1)
                    return Resources.NotApplicable;

                return Items[0].Uri;
            }
        }

        public string Access 
        {
            get
            {
                if (Items.Length > 1)
                    return Resources.NotApplicable;

                return Items[0].Properties.IsPublic ?
                    Resources.Public :
                    Resources.Private;
            }
        }

        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                // Null means the size has not been computed yet, which is distinct from a total of
                // zero bytes.
                if (!CalcLength.HasValue)
                    return Resources.Calculating;

                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        #endregion
    }
}
