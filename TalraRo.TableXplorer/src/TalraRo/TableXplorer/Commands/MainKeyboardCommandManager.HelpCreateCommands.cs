/*
 * Ribbon commands that open the help file and create an item under the currently selected tree
 * node. The create command is enabled whenever the current node reports that it can create. Two
 * subclasses keep that behaviour and change only visibility: one shows the button for storage
 * account nodes of either Azure type, the other for SimpleDB ones. Each Execute wraps its work in
 * a wait cursor, and a finally block turns the cursor off again even when the work throws.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Hierarchy;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonHelpCommand : CommandBase
    {
        public const string HelpFileName = "TalraRo.TableXplorer.chm";

        public override bool IsEnabled(object state)
        {
            return true;
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // The inner catch logs any failure to start the help file, so a missing or
                // unopenable .chm leaves only a log entry and no error dialog.
                try
                {
                    // The help file is expected in the application's startup folder.
                    System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, HelpFileName));
                }
                catch(Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }

    internal class RibbonCreateCommand : RibbonNodeCommand
    {
        public override bool IsEnabled(object state)
        {
            // Verify that the node can execute create command
            var node = GetCurrentNode();
            return node != null && node.CanExecuteCreate();
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // Execute checks IsEnabled and the node again itself, so invoking it while the
                // command would be disabled does nothing.
                if (IsEnabled(state))
                {
                    var node = GetCurrentNode();
                    if (node != null)
                    {
                        node.ExecuteCreate();
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }

    internal class RibbonCreateTableCommand : RibbonCreateCommand
    {
        public override bool IsVisible(object state)
        {
            // Verify that the node can execute create command
            var node = GetCurrentNode();
            if (node != null && node.CanExecuteCreate())
            {
                // When the node is not a storage account node (As yields null), the button stays
                // hidden even though the node can create.
                var storageAccountNode = node.As<StorageAccountNode>();
                if (storageAccountNode != null)
                {
                    return storageAccountNode.StorageAccount.Type == StorageAccountType.WindowsAzure ||
                           storageAccountNode.StorageAccount.Type == StorageAccountType.WindowsAzureDevStorage;
                }
            }
            return false;
        }
    }

    internal class RibbonCreateDomainCommand : RibbonCreateCommand
    {
        public override bool IsVisible(object state)
        {
            // Verify that the node can execute create command
            var node = GetCurrentNode();
            if (node != null && node.CanExecuteCreate())
            {
                var storageAccountNode = node.As<StorageAccountNode>();
                if (storageAccountNode != null)
                {
                    // The domain button appears only for SimpleDB accounts, the complement of the
                    // table button above.
                    return storageAccountNode.StorageAccount.Type == StorageAccountType.AmazonSimpleDB;
                }
            }
            return false;
        }
    }
}
