using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using VSXtra.Commands;
using VSXtra.Package;
using VSXtra.Windows;

namespace TalraRo.AzureXplorer.Host
{
    /// <summary>
    /// Does the part of Visual Studio: loads the package, shows its tool windows as forms, and
    /// gives each window a menu with one item per command id of PkgCmdIDList, plus the context
    /// menus the package asks for.
    /// </summary>
    internal static class Program
    {
        /// <summary>The command set of each group of PkgCmdIDList constants, by name prefix.</summary>
        private static readonly Dictionary<string, string> CommandSets = new Dictionary<string, string>
        {
            { "cmdidAzureXplorer", "guidAzureXplorerCmdSet" },
            { "cmdidMyCommand", "guidAzureXplorerCmdSet" },
            { "cmdidBlob", "guidBlobToolWindowCmdSet" },
            { "cmdidTable", "guidTableToolWindowCmdSet" },
            { "cmdidQueue", "guidQueueToolWindowCmdSet" },
            { "cmdidLogViewer", "guidLogViewerToolWindowCmdSet" },
        };

        private static AzureXplorerPackage package;
        private static List<Tuple<string, CommandID>> commandIds;

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            package = new AzureXplorerPackage();
            commandIds = ReadCommandIds();
            package.ToolWindowCreated += (sender, e) => AddMenu(e.Pane);
            package.MenuCommandService.ContextMenuRequested += (sender, e) => ShowContextMenu(e);
            package.SetSite(null);

            // The View menu command of the package shows the explorer.
            var explorerId = commandIds.First(x => x.Item1 == "cmdidAzureXplorerToolWindow").Item2;
            package.MenuCommandService.GlobalInvoke(explorerId);
            var explorer = package.FindToolWindow<AzureXplorerToolWindow>(0, false);
            Application.Run(explorer.Frame.Form);
        }

        private static List<Tuple<string, CommandID>> ReadCommandIds()
        {
            var assembly = typeof(AzureXplorerPackage).Assembly;
            var guids = assembly.GetType("TalraRo.AzureXplorer.GuidList");
            var ids = assembly.GetType("TalraRo.AzureXplorer.PkgCmdIDList");
            return ids.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => Tuple.Create(f.Name, CommandSets.FirstOrDefault(p => f.Name.StartsWith(p.Key)).Value, Convert.ToInt32(f.GetValue(null))))
                .Where(x => x.Item2 != null)
                .Select(x => Tuple.Create(x.Item1, new CommandID((Guid)guids.GetField(x.Item2, BindingFlags.Public | BindingFlags.Static).GetValue(null), x.Item3)))
                .ToList();
        }

        /// <summary>The command behind an id: the pane's own first, then the package's.</summary>
        private static OleMenuCommand Find(IToolWindowPane pane, CommandID id)
        {
            OleMenuCommand command;
            if (pane != null && pane.Commands.TryGetValue(id, out command))
                return command;
            return package.MenuCommandService.FindCommand(id) as OleMenuCommand;
        }

        /// <summary>A "Commands" menu on the window's form, one item per command id of its command set.</summary>
        private static void AddMenu(IToolWindowPane pane)
        {
            var menu = new ToolStripMenuItem("&Commands");
            foreach (var entry in commandIds)
            {
                var command = Find(pane, entry.Item2);
                if (command == null || entry.Item1.EndsWith("List"))
                    continue;
                var text = Humanize(entry.Item1);
                if (Find(pane, new CommandID(entry.Item2.Guid, entry.Item2.ID + 1)) != null && commandIds.Any(x => x.Item1 == entry.Item1 + "List"))
                {
                    menu.DropDownItems.Add(ComboItem(pane, text, entry.Item2));
                    continue;
                }
                var item = new ToolStripMenuItem(text) { Tag = entry.Item2 };
                item.Click += (sender, e) => Invoke(pane, (CommandID)((ToolStripItem)sender).Tag, null);
                menu.DropDownItems.Add(item);
            }
            menu.DropDownOpening += (sender, e) =>
            {
                foreach (ToolStripItem item in menu.DropDownItems)
                {
                    var command = Find(pane, (CommandID)item.Tag);
                    CommandBinder.UpdateStatus(command);
                    item.Visible = command.Visible;
                    item.Enabled = command.Enabled;
                    if (item is ToolStripMenuItem)
                        ((ToolStripMenuItem)item).Checked = command.Checked;
                }
            };
            var strip = new MenuStrip();
            strip.Items.Add(menu);
            pane.Frame.Form.Controls.Add(strip);
            pane.Frame.Form.MainMenuStrip = strip;
        }

        /// <summary>A combo command: typed text, or the chosen item, goes in as the command's input; as in the
        /// shell, the source and search combos (dynamic combos) hand on their text as it changes, the others
        /// (index combos) the chosen item's index.</summary>
        private static ToolStripItem ComboItem(IToolWindowPane pane, string text, CommandID id)
        {
            var combo = new ToolStripComboBox(text) { Tag = id, ToolTipText = text };
            bool byText = text.EndsWith("Source") || text.EndsWith("Search");
            combo.TextChanged += (sender, e) =>
            {
                if (byText)
                    Invoke(pane, id, combo.Text);
            };
            combo.SelectedIndexChanged += (sender, e) =>
            {
                if (!byText)
                    Invoke(pane, id, combo.SelectedIndex);
            };
            combo.DropDown += (sender, e) =>
            {
                var list = Query(pane, new CommandID(id.Guid, id.ID + 1)) as string[];
                if (list != null)
                {
                    combo.Items.Clear();
                    combo.Items.AddRange(list);
                }
            };
            return combo;
        }

        /// <summary>Asks a command for its value through a native VARIANT, as the shell does for combos.</summary>
        private static object Query(IToolWindowPane pane, CommandID id)
        {
            var command = Find(pane, id);
            if (command == null)
                return null;
            var variant = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(32);
            try
            {
                NativeMethodsVariantInit(variant);
                command.Invoke(null, variant);
                return System.Runtime.InteropServices.Marshal.GetObjectForNativeVariant(variant);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(variant);
            }
        }

        private static void NativeMethodsVariantInit(IntPtr variant)
        {
            for (int i = 0; i < 32; i++)
                System.Runtime.InteropServices.Marshal.WriteByte(variant, i, 0);
        }

        private static void Invoke(IToolWindowPane pane, CommandID id, object input)
        {
            var command = Find(pane, id);
            if (command == null)
                return;
            CommandBinder.UpdateStatus(command);
            if (command.Enabled)
                command.Invoke(input, IntPtr.Zero);
        }

        /// <summary>
        /// The context menu asked for: every enabled, visible command of the menu's command set,
        /// the explorer's being the context-menu commands of PkgCmdIDList.
        /// </summary>
        private static void ShowContextMenu(ContextMenuEventArgs e)
        {
            var pane = e.Target as IToolWindowPane;
            var menu = new ContextMenuStrip();
            foreach (var entry in commandIds.Where(x => x.Item2.Guid == e.Menu.Guid && !x.Item1.EndsWith("List")))
            {
                if (pane == null && !entry.Item1.StartsWith("cmdidAzureXplorerContextMenu"))
                    continue;
                var command = Find(pane, entry.Item2);
                if (command == null)
                    continue;
                CommandBinder.UpdateStatus(command);
                if (!command.Visible || !command.Enabled)
                    continue;
                var id = entry.Item2;
                menu.Items.Add(Humanize(entry.Item1), null, (sender, args) => Invoke(pane, id, null));
            }
            // The explorer's menu also holds the shell's standard Delete command.
            var delete = new CommandID(Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97, (int)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Delete);
            var deleteCommand = pane == null ? Find(null, delete) : null;
            if (deleteCommand != null)
            {
                CommandBinder.UpdateStatus(deleteCommand);
                if (deleteCommand.Visible && deleteCommand.Enabled)
                    menu.Items.Add("Delete", null, (sender, args) => Invoke(null, delete, null));
            }
            if (menu.Items.Count > 0)
                menu.Show(e.Location);
        }

        private static string Humanize(string name)
        {
            foreach (var prefix in CommandSets.Keys.OrderByDescending(x => x.Length))
            {
                if (name.StartsWith(prefix))
                {
                    name = name.Substring(prefix.Length);
                    break;
                }
            }
            name = name.StartsWith("ContextMenu") && name.Length > 11 ? name.Substring(11) : name;
            name = name.StartsWith("MainToolbar") && name.Length > 11 ? name.Substring(11) : name;
            return System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
