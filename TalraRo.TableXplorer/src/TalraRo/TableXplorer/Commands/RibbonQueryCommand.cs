using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Commands
{
    /// <summary>
    /// Opens the selected table (or domain) in a table form; TopRows limits the rows first fetched
    /// ("select top 1000").
    /// </summary>
    internal class RibbonQueryCommand : RibbonNodeCommand
    {
        public int? TopRows { get; set; }

        public override bool IsEnabled(object state)
        {
            var node = GetCurrentNode();
            return node != null && node.CanExecuteManage();
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                if (IsEnabled(state))
                {
                    GetCurrentNode().ExecuteManage(TopRows);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
