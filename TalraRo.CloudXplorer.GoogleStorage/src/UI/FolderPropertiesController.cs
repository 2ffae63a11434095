using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.WindowsAzure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    /// <summary>
    /// Folder properties: the ACL and HTTP headers set here are applied to every object below the
    /// selected folders; the default attributes are kept per folder.
    /// </summary>
    internal class FolderPropertiesController
    {
        public FolderPropertiesModel Model { get; private set; }

        public FolderPropertiesController(ICloudItem[] items)
        {
            if (items == null) throw new ArgumentNullException("items");

            Model = new FolderPropertiesModel(items[0].StorageAccount.IsReadOnly, items[0].GetParent(),
                items.Cast<FolderItem>().Select(x => x.Folder).ToArray());
        }

        public async Task LoadPermissionsAsync(GsFolder folder)
        {
            // A folder has no ACL of its own: its placeholder object carries the one shown.
            var acl = await Task.Run(() => GetPlaceholder(folder).GetAclAsync());
            Model.SetAcl(acl);
        }

        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();
            long length = 0;
            foreach (var folder in Model.Items)
            {
                var objects = await Task.Run(() => folder.ListObjectsAsync(true, true));
                if (cancelCallback()) return;
                length += objects.OfType<GsObject>().Sum(x => x.Properties.Length ?? 0);
            }
            Model.CalcLength = length;
            updateCallback();
        }

        /// <summary>
        /// Returns true when the progress dialog was cancelled.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog, ICloudItem parent)
        {
            if (Model.Items.Length == 1)
            {
                var item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.GoogleStorage).CreateItem(Model.Items[0]);
                IoC.Resolve<DefaultAttributesManager>().Set(item, new DefaultAttributes
                {
                    ContentType = Model.DefAttrContentType,
                    ContentEncoding = Model.DefAttrContentEncoding,
                    ContentLanguage = Model.DefAttrContentLanguage,
                    CacheControl = Model.DefAttrCacheControl,
                    ContentDisposition = Model.DefAttrContentDisposition
                });
            }

            if (!Model.IsModified) return false;

            var objects = new List<GsObject>();
            foreach (var folder in Model.Items)
            {
                objects.AddRange((await Task.Run(() => folder.ListObjectsAsync(false, true))).OfType<GsObject>());
            }
            dialog.Mode = OperationMode.Run;
            dialog.TotalCount = (ulong)objects.Count;

            foreach (var obj in objects)
            {
                if (dialog.IsCancelled) return true;

                dialog.ItemPath = obj.Path;
                await Task.Run(async () =>
                {
                    if (Model.HeadersModified)
                    {
                        await obj.GetPropertiesAsync();
                        var props = obj.Properties;
                        if (Model.ContentType != null) props.ContentType = Model.ContentType;
                        if (Model.ContentEncoding != null) props.ContentEncoding = Model.ContentEncoding;
                        if (Model.ContentLanguage != null) props.ContentLanguage = Model.ContentLanguage;
                        if (Model.CacheControl != null) props.CacheControl = Model.CacheControl;
                        if (Model.ContentDisposition != null) props.ContentDisposition = Model.ContentDisposition;
                        await obj.SetPropertiesAsync(props);
                    }
                    if (Model.AclModified)
                    {
                        await obj.SetAclAsync(Model.Acl);
                    }
                });
                dialog.Count = dialog.Count + 1;
            }

            Model.IsModified = false;
            return false;
        }

        private static GsObject GetPlaceholder(GsFolder folder)
        {
            return folder.Bucket.GetObjectReference(folder.Prefix.TrimEnd('/') + "/");
        }
    }

    internal class FolderPropertiesModel
    {
        private bool m_isModified;
        private GsAccessControlPolicy m_acl;
        private string m_contentType, m_contentEncoding, m_contentLanguage, m_cacheControl, m_contentDisposition;

        public FolderPropertiesModel(bool isReadOnly, ICloudItem parent, GsFolder[] items)
        {
            IsReadOnly = isReadOnly;
            Parent = parent;
            Items = items;
        }

        public event EventHandler<EventArgs> PropertyChanged;

        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }

        public GsFolder[] Items { get; private set; }

        public bool IsModified
        {
            get { return m_isModified; }
            set
            {
                m_isModified = value;
                if (!value) AclModified = HeadersModified = false;
                PropertyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool AclModified { get; private set; }

        public bool HeadersModified { get; private set; }

        public string Name { get { return Items.Length == 1 ? Items[0].Name : string.Join(", ", Items.Select(x => x.Name)); } }

        public string Type
        {
            get
            {
                if (Items.Length != 1) return string.Format(Properties.Resources.Folders, Items.Length);
                var info = new ShellInfo { Attributes = ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.TypeName, FileAttributes = System.IO.FileAttributes.Directory };
                ShellInfoHelper.GetShellInfo(IoC.Resolve<ICloudItemFactory>(StorageAccountType.GoogleStorage).CreateItem(Items[0]), info);
                return info.TypeName;
            }
        }

        public string Url { get { return Items.Length == 1 ? Items[0].Uri : string.Empty; } }

        public long? CalcLength { get; set; }

        public string Length { get { return CalcLength.HasValue ? FormatHelper.FormatSizeEx(CalcLength.Value) : Properties.Resources.Calculating; } }

        public void SetAcl(GsAccessControlPolicy acl) { m_acl = acl; }

        public GsAccessControlPolicy Acl
        {
            get { return m_acl; }
            set { m_acl = value; AclModified = true; IsModified = true; }
        }

        public string ContentType { get { return m_contentType; } set { m_contentType = value; SetHeadersModified(); } }
        public string ContentEncoding { get { return m_contentEncoding; } set { m_contentEncoding = value; SetHeadersModified(); } }
        public string ContentLanguage { get { return m_contentLanguage; } set { m_contentLanguage = value; SetHeadersModified(); } }
        public string CacheControl { get { return m_cacheControl; } set { m_cacheControl = value; SetHeadersModified(); } }
        public string ContentDisposition { get { return m_contentDisposition; } set { m_contentDisposition = value; SetHeadersModified(); } }

        public string DefAttrContentType { get; set; }
        public string DefAttrContentEncoding { get; set; }
        public string DefAttrContentLanguage { get; set; }
        public string DefAttrCacheControl { get; set; }
        public string DefAttrContentDisposition { get; set; }

        public void SetDefAttrContentType(string value) { DefAttrContentType = value; }
        public void SetDefAttrContentEncoding(string value) { DefAttrContentEncoding = value; }
        public void SetDefAttrContentLanguage(string value) { DefAttrContentLanguage = value; }
        public void SetDefAttrCacheControl(string value) { DefAttrCacheControl = value; }
        public void SetDefAttrContentDisposition(string value) { DefAttrContentDisposition = value; }

        private void SetHeadersModified()
        {
            HeadersModified = true;
            IsModified = true;
        }
    }
}
