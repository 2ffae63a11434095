using System.Collections.Generic;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common.Commands
{
    /// <summary>
    /// Maps key combinations (key code and modifiers) to commands; a later Register of the same
    /// keys replaces the earlier command.
    /// </summary>
    public class KeyboardCommandManager
    {
        private readonly Dictionary<Keys, CommandBase> m_commands = new Dictionary<Keys, CommandBase>();

        public void Register<T>(Keys keys) where T : CommandBase, new()
        {
            m_commands[keys] = new T();
        }

        public bool Process(Keys keys)
        {
            return Process(keys, null);
        }

        /// <summary>
        /// Returns true when the keys are mapped; the command runs only when it is enabled.
        /// </summary>
        public bool Process(Keys keys, object state)
        {
            CommandBase command;
            if (!m_commands.TryGetValue(keys, out command))
            {
                return false;
            }
            if (command.IsEnabled(state))
            {
                command.Execute(state);
            }
            return true;
        }
    }
}
