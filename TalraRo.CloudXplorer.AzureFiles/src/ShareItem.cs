/*
 * Wraps a Share as a browsable container item that exposes its account, name and modification
 * time, supports binary serialization of the wrapped share, and builds context menus for
 * selections inside the share. Equality and hashing are delegated to the wrapped Share, and the
 * item's parent is an item for the share's account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Commands;
using TalraRo.CloudXplorer.AzureFiles.Helpers;

namespace TalraRo.CloudXplorer.AzureFiles
{
  [Serializable]
  public class ShareItem : StorageItemBase, ICloudContainerItem, IEquatable<ShareItem>, ISerializable, IContextMenuBehavior
  {
    public Share Share { get; private set; }

    /// <summary>
    /// Throws on null, so a normally constructed item always has a share.
    /// </summary>
    public ShareItem(Share share)
    {
      if (share == null)
        throw new ArgumentNullException("share");

      Share = share;
    }

    #region Deserialization
    /// <summary>
    /// Restores the share from the "Share" entry that GetObjectData writes, so the two key names
    /// must stay in step.
    /// </summary>
    protected ShareItem(SerializationInfo info, StreamingContext context)
    {
      Share = (Share)info.GetValue("Share", typeof(Share));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Share", Share);
    }
    #endregion

    #region ICloudItem Members

    public IStorageAccount StorageAccount
    {
      get { return Share.Account; }
    }

    /// <summary>
    /// Shares report no size, so this is always null.
    /// </summary>
    public long? Size
    {
      get { return null;  }
    }
    
    public string Name
    {
      get { return Share.Name; }
    }

    public string Type
    {
      get { return Properties.Resources.Share; }
    }

    public DateTime? LastModifiedUtc
    {
      get { return Share.Properties.LastModifiedUtc; }
    }

    public bool IsGhost
    {
      get { return false; }
    }

    public bool IsLink
    {
      get { return false; }
    }

    #endregion

    #region IContextMenuBehavior
    /// <summary>
    /// A null selection gets an empty menu. An empty selection gets Upload and New Folder. A
    /// non-empty selection gets commands only when it consists entirely of files.
    /// </summary>
    public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
    {
      if (items == null || items.Length == 0)
      {
        if (items != null)
        {
          // A null entry is placed between the two commands, as null entries are placed between
          // command groups elsewhere in this method.
          return new MenuItemCommandBase[] { 
            new MenuItemCommand<UploadCommand>() { 
              Text = Properties.Menus.Upload
            }, 
            null,
            new MenuItemCommand<NewFolderCommand>() { 
              Text = Properties.Menus.NewFolder, 
              CanHide = true 
            } 
          };
        }
        else
        {
          return new MenuItemCommandBase[0];
        }
      }
      else if (items != null && items.Length > 0)
      {
        // If any selected item is not a FileItem, the list stays empty and an empty array is
        // returned.
        List<MenuItemCommandBase> menuItems = new List<MenuItemCommandBase>();

        // File Commands
        if (items.All(x => x is FileItem))
        {
          menuItems.Add(null);
          menuItems.Add(new MenuItemCommand<CopyPathCommand>() { 
            Text = Properties.Menus.CopyPath,
            CanHide = true
          });

          // Creating Shared Access Signature from policy only supported when using storage account
          if (!AccountHelper.IsSharedAccess(Share.Account))
          {
            // Policies are looked up for this share; a null or empty result adds no submenu.
            var policies = SharePolicyManager.GetPolicies(Share);
            if (policies != null && policies.Count > 0)
            {
              MenuItemCommandContainer sharedAccessSignatureMenu = new MenuItemCommandContainer()
              {
                Text = Properties.Menus.SharedAccessSignatureFromPolicy
              };
              
              sharedAccessSignatureMenu.Items.AddRange(policies.Select((x) =>
              {
                // The label combines the policy Id with its local-time window in the "G" format,
                // and an open end is shown as "...". For example, a policy with only a start time
                // becomes "Id (start-...)".
                var policyDescription = x.Id;
                if (x.StartTime != null)
                {
                  if (x.ExpiryTime != null)
                  {
                    policyDescription = string.Format("{0} ({1}-{2})",
                                                      policyDescription,
                                                      x.StartTime.Value.ToLocalTime().ToString("G"),
                                                      x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                  }
                  else
                  {
                    policyDescription = string.Format("{0} ({1}-...)",
                      policyDescription,
                      x.StartTime.Value.ToLocalTime().ToString("G"));
                  }
                }
                else if (x.ExpiryTime != null)
                {
                  policyDescription = string.Format("{0} (...-{1})",
                    policyDescription,
                    x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                }

                // The policy is stored in Tag so the command can tell which policy was picked.
                return new MenuItemCommand<SharedAccessSignatureFromPolicyCommand>()
                {
                  Tag = x,
                  Text = policyDescription
                };
              }));

              menuItems.Add(sharedAccessSignatureMenu);
            }
          }
        }

        return menuItems.ToArray();
      }

      return new MenuItemCommandBase[0];
    }        
    #endregion

    /// <summary>
    /// Another ShareItem is compared by its share; anything else falls back to reference equality.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is ShareItem)
        return Equals((ShareItem)obj);

      return base.Equals(obj);
    }

    /// <summary>
    /// Hashes the share, so items that are equal under Equals hash alike.
    /// </summary>
    public override int GetHashCode()
    {
      return Share.GetHashCode();
    }

    #region IEquatable<ShareItem> Members

    public bool Equals(ShareItem other)
    {
      return Share.Equals(other.Share);
    }

    #endregion

    #region ICloudContainerItem
    /// <summary>
    /// Creates a new AccountItem for the share's account on every call.
    /// </summary>
    public ICloudItem GetParent()
    {
      return new AccountItem(StorageAccount);
    }
    #endregion
  }
}
