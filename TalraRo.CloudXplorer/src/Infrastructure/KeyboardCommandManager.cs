/*
 * Maps key combinations to commands and runs the matching one for a key press. The static
 * constructor resolves each command from IoC and fills the table, so the container must be ready
 * before the class is first used; ProcessAsync then looks up the keys, checks CanExecute and
 * starts the command.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Infrastructure.Commands;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Infrastructure
{
    internal static class KeyboardCommandManager
    {
        /// <summary>
        /// A later Register for the same keys replaces the earlier command.
        /// </summary>
        public static Dictionary<Keys, CommandBase> Commands = new Dictionary<Keys, CommandBase>();

        public static void Register<T>(Keys keys)
            where T : CommandBase
        {
            CommandBase command = IoC.Resolve<T>();
            Commands[keys] = command;
        }

        static KeyboardCommandManager()
        {
            Register<NavigateCommand>(Keys.Enter);
            Register<GoBackCommand>(Keys.Back);
            Register<GoUpCommand>(Keys.Alt | Keys.Up);
            // One command type can be bound to several keys, as GoBack is to Back and Alt+Left.
            Register<GoBackCommand>(Keys.Alt | Keys.Left);
            Register<GoForwardCommand>(Keys.Alt | Keys.Right);
            Register<RefreshCommand>(Keys.F5);
            Register<CopyCommand>(Keys.C | Keys.Control);
            Register<CutCommand>(Keys.X | Keys.Control);
            Register<PasteCommand>(Keys.V | Keys.Control);
            Register<DeleteCommand>(Keys.Delete);
            Register<DeleteCommand>(Keys.Delete | Keys.Shift);
            Register<RenameCommand>(Keys.F2);
            Register<DownloadCommand>(Keys.F10);
            Register<AddFavoriteCommand>(Keys.F12);
            Register<PropertiesCommand>(Keys.Alt | Keys.Enter);
            Register<SearchCommand>(Keys.F | Keys.Control);
            Register<HelpCommand>(Keys.F1);
        }

        public static bool ProcessAsync(Keys keys, CommandState state)
        {
            CommandBase command;
            // Returns false when the keys are unbound or the command cannot run, leaving the key
            // to the caller; true means the command was started, not that it has finished.
            if (Commands.TryGetValue(keys, out command) && command.CanExecute(state))
            {
                command.ExecuteAsync(state);
                return true;
            }
            return false;
        }
    }
}
