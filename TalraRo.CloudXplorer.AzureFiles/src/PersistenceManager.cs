/*
 * Writes Azure Files shares and folders to XML and reads them back as cloud items, and is exported
 * through MEF as the persistence manager for the AzureFiles account type. Persist emits a Share
 * element for each share item, or a Folder element that nests the share's Share element before the
 * folder's own Name, ETag and LastModified. UnPersist reads the same layout back and resolves the
 * share's account by name and endpoint against the accounts currently registered with the account
 * manager. When no registered account matches, nothing is returned. Stored folder paths are
 * rebuilt into a chain of parent folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles
{
  [Export(typeof(IPersistenceManager))]
  [ExportMetadata("AccountType", StorageAccountType.AzureFiles)]
  public class PersistenceManager : IPersistenceManager
  {
    /// <summary>
    /// Builds a probe account info from the stored name and endpoint and relies on
    /// StorageAccountInfo.Equals. Names therefore match case-insensitively, and a registered
    /// account with a shared access URI never matches because the probe has none. Returns null when
    /// nothing matches.
    /// </summary>
    protected virtual IStorageAccount FindAccount(string name, string endpoint)
    {
      return IoC.Resolve<IAccountManager>().Accounts
        .FirstOrDefault(x => x.Type == StorageAccountType.AzureFiles &&
          new StorageAccountInfo(name) { AdditionalInfo = endpoint }
            .Equals(x.AccountInfo));
    }

    /// <summary>
    /// Returns null unless Account and Name are both non-empty and a matching account is found.
    /// ETag and LastModified are copied onto the new share properties as read.
    /// </summary>
    private Share UnpersistShare(XmlNode node)
    {
      var accountName = XmlHelper.GetNodeStringValue(node, "Account");
      var endpoint = XmlHelper.GetNodeStringValue(node, "Endpoint");
      var shareName = XmlHelper.GetNodeStringValue(node, "Name");
      var etag = XmlHelper.GetNodeStringValue(node, "ETag");
      var lastModifiedUtc = XmlHelper.GetNodeDateTimeValue(node, "LastModified", true);

      // This check comes first because the probe account built in FindAccount throws
      // ArgumentNullException on an empty name.
      if (!string.IsNullOrEmpty(accountName) && !string.IsNullOrEmpty(shareName))
      {
        var account = FindAccount(accountName, endpoint);
        if (account != null)
          return new Share(account, new ShareProperties(shareName) { ETag = etag, LastModifiedUtc = lastModifiedUtc });
      }

      return null;
    }

    private void PersistShare(XmlWriter writer, Share share)
    {
      writer.WriteStartElement("Share");
      writer.WriteElementString("Account", share.Account.AccountInfo.AccountName);
      writer.WriteElementString("Endpoint", share.Account.AccountInfo.AdditionalInfo);
      writer.WriteElementString("Name", share.Properties.Name);
      writer.WriteElementString("ETag", share.Properties.ETag);
      // A missing timestamp is written as an empty element rather than left out, so every Share
      // element has the same five children.
      writer.WriteElementString("LastModified", 
        share.Properties.LastModifiedUtc.HasValue 
          ? DateTimeHelper.ConvertDateTimeToIsoString(share.Properties.LastModifiedUtc.Value)
          : string.Empty);
      writer.WriteEndElement();
    }

    #region IPersistenceManager Members
    public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
    {
      foreach (var item in items)
      {
        // Any item that is not a ShareItem is cast to FolderItem, so items of other types throw
        // InvalidCastException.
        var newShareItem = item as ShareItem;
        if (newShareItem != null)
        {
          var share = newShareItem.Share;
          PersistShare(writer, share);
        }
        else
        {
          var folder = ((FolderItem)item).Folder;
          writer.WriteStartElement("Folder");
          // UnPersist reads this nested Share element to bind the folder back to its share and
          // account.
          PersistShare(writer, folder.Share);
          writer.WriteElementString("Name", folder.Properties.Name);
          writer.WriteElementString("ETag", folder.Properties.ETag);
          writer.WriteElementString("LastModified", 
            folder.Properties.LastModifiedUtc.HasValue 
              ? DateTimeHelper.ConvertDateTimeToIsoString(folder.Properties.LastModifiedUtc.Value)
              : string.Empty);
          writer.WriteEndElement();
        }
      }
    }

    public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
    {
      // A Folder element takes precedence, and a Share child is read only when there is no Folder.
      // Only the first matching child is used, so at most one item is yielded.
      var folderNode = doc.SelectSingleNode("Folder");
      if (folderNode == null)
      {
        var shareNode = doc.SelectSingleNode("Share");
        if (shareNode != null)
        {
          var share = UnpersistShare(shareNode);
          if (share != null)
            yield return new ShareItem(share);
        }
      }
      else
      {
        var folderName = XmlHelper.GetNodeStringValue(folderNode, "Name");
        if (!string.IsNullOrEmpty(folderName))
        {
          var shareNode = folderNode.SelectSingleNode("Share");
          if (shareNode != null)
          {
            var share = UnpersistShare(shareNode);
            if (share != null)
            {
              var etag = XmlHelper.GetNodeStringValue(folderNode, "ETag");
              var lastModifiedUtc = XmlHelper.GetNodeDateTimeValue(folderNode, "LastModified", true);
              // Example: "a/b\c/" splits into a, b and c, which yields folders "a/", "a/b/" and
              // "a/b/c/", each the parent of the next; the deepest one is returned.
              var folderBreadCrumbs = folderName.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
              Folder folder = new Folder(share, new FolderProperties(folderBreadCrumbs[0] + '/') { ETag = etag, LastModifiedUtc = lastModifiedUtc });
              foreach (string part in folderBreadCrumbs.Skip(1))
              {
                // Every folder in the chain gets the ETag and LastModified stored for the leaf
                // folder.
                folder = new Folder(share, folder, new FolderProperties(folder.Properties.Name + part + '/') { ETag = etag, LastModifiedUtc = lastModifiedUtc });
              }

              yield return new FolderItem(folder);
            }
          }
        }
      }
    }            
    #endregion
  }
}
