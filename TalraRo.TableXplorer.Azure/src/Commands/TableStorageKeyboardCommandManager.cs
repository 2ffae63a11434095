/*
 * Maps key combinations to shared command instances, which the static constructor fills in.
 * Process looks up the exact key value, modifier flags included, and runs the matching command.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Commands;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal static class TableStorageKeyboardCommandManager
    {
        /// <summary>
        /// One command instance per key value; registering a key a second time replaces the earlier
        /// entry.
        /// </summary>
        public static Dictionary<Keys, CommandBase> Commands = new Dictionary<Keys, CommandBase>();

        public static void Register<T>(Keys keys) where T : CommandBase, new()
        {
            // Each registration creates its own instance, so Insert and Add get separate instances
            // of the add command.
            CommandBase cmd = new T();
            Commands[keys] = cmd;
        }

        static TableStorageKeyboardCommandManager()
        {
            Register<RibbonTableStorageExecuteQueryCommand>(Keys.F5);
            Register<RibbonTableStorageAddEntityCommand>(Keys.Insert);
            Register<RibbonTableStorageAddEntityCommand>(Keys.Add);
            // The lookup needs the combined value, so Enter without Alt is not mapped here.
            Register<RibbonTableStorageEditEntityCommand>(Keys.Enter | Keys.Alt);
            Register<RibbonTableStorageDeleteEntitiesCommand>(Keys.Delete);
            Register<RibbonTableStorageDeleteEntitiesCommand>(Keys.Delete | Keys.Shift);
        }

        public static bool Process(Keys keys)
        {
            // Runs the command with a null state.
            return Process(keys, null);
        }

        public static bool Process(Keys keys, TableStorageCommandState state)
        {
            CommandBase cmd;
            // Returns true whenever a command is registered for the key, whether or not the
            // command actually did anything, since commands check IsEnabled inside Execute.
            if (Commands.TryGetValue(keys, out cmd))
            {
                cmd.Execute(state);
                return true;
            }
            return false;
        }
    }
}
