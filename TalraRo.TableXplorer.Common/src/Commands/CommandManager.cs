using System.Collections.Generic;
using DevExpress.XtraBars;

namespace TalraRo.TableXplorer.Common.Commands
{
    /// <summary>
    /// Binds bar items to commands: a click executes the command, and RaiseCanExecuteChanged asks
    /// every command again whether its item is enabled, visible and checked.
    /// </summary>
    public abstract class CommandManager
    {
        private readonly List<KeyValuePair<BarItem, CommandBase>> m_bindings = new List<KeyValuePair<BarItem, CommandBase>>();

        public void Bind(BarItem item, CommandBase command)
        {
            m_bindings.Add(new KeyValuePair<BarItem, CommandBase>(item, command));
            item.ItemClick += (sender, e) =>
            {
                if (IsCommandEnabled(command, null))
                {
                    ExecuteCommand(command, null);
                }
                RaiseCanExecuteChanged();
            };
        }

        public virtual void RaiseCanExecuteChanged()
        {
            foreach (var binding in m_bindings)
            {
                var item = binding.Key;
                var command = binding.Value;
                item.Visibility = IsCommandVisible(command, null) ? BarItemVisibility.Always : BarItemVisibility.Never;
                item.Enabled = IsCommandEnabled(command, null);
                var checkItem = item as BarCheckItem;
                if (checkItem != null)
                {
                    checkItem.Checked = IsCommandChecked(command, null);
                }
            }
        }

        protected virtual bool IsCommandEnabled(CommandBase command, object state)
        {
            return command.IsEnabled(state);
        }

        protected virtual bool IsCommandVisible(CommandBase command, object state)
        {
            return command.IsVisible(state);
        }

        protected virtual bool IsCommandChecked(CommandBase command, object state)
        {
            return command.IsChecked(state);
        }

        protected virtual void ExecuteCommand(CommandBase command, object state)
        {
            command.Execute(state);
        }
    }
}
