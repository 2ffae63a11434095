/*
 * Re-sorts the list view through ListManager.SortItems. Each sort setting is the sort index, the
 * descending flag, and the alphabetical-versus-natural flag. Each command changes exactly one of
 * those settings and passes the other two from the list manager's current state, so switching the
 * column keeps the direction and method, and switching the direction keeps the column. Every
 * command passes true as the last argument. SortByCommand overrides nothing and takes all its
 * behavior from CommandBase.
 */
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    /// <summary>
    /// With no overrides, this exported command behaves only as CommandBase defines.
    /// </summary>
    [Export]
    internal class SortByCommand : CommandBase
    {
    }

    [Export]
    internal class SortByNameCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            // The four column commands pass fixed indices: 0 here, 2 for date modified, 3 for type
            // and 1 for size. The list manager resolves the current direction and method each time
            // it is called.
            IoC.Resolve<ListManager>().SortItems(0, IoC.Resolve<ListManager>().SortDescending, IoC.Resolve<ListManager>().SortAlphabetically, true);
        }
    }

    [Export]
    internal class SortByDateModifiedCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().SortItems(2, IoC.Resolve<ListManager>().SortDescending, IoC.Resolve<ListManager>().SortAlphabetically, true);
        }
    }

    [Export]
    internal class SortByTypeCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().SortItems(3, IoC.Resolve<ListManager>().SortDescending, IoC.Resolve<ListManager>().SortAlphabetically, true);
        }
    }

    [Export]
    internal class SortBySizeCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().SortItems(1, IoC.Resolve<ListManager>().SortDescending, IoC.Resolve<ListManager>().SortAlphabetically, true);
        }
    }

    [Export]
    internal class SortAscendingCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            // Ascending and descending keep the current SortIndex and force only the direction
            // flag, false here and true in SortDescendingCommand.
            IoC.Resolve<ListManager>().SortItems(IoC.Resolve<ListManager>().SortIndex, false, IoC.Resolve<ListManager>().SortAlphabetically, true);
        }
    }

    [Export]
    internal class SortDescendingCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().SortItems(IoC.Resolve<ListManager>().SortIndex, true, IoC.Resolve<ListManager>().SortAlphabetically, true);
        }
    }

    [Export]
    internal class SortAlphabeticalMethodCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            // The two method commands keep the current index and direction. This one passes true
            // for alphabetical sorting, and SortNaturalMethodCommand passes false.
            IoC.Resolve<ListManager>().SortItems(IoC.Resolve<ListManager>().SortIndex, IoC.Resolve<ListManager>().SortDescending, true, true);
        }
    }

    [Export]
    internal class SortNaturalMethodCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().SortItems(IoC.Resolve<ListManager>().SortIndex, IoC.Resolve<ListManager>().SortDescending, false, true);
        }
    }
}
