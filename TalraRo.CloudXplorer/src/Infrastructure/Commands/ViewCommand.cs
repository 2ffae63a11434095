/*
 * Switches the list view's display mode by setting ListView.View to one of the WinForms View
 * values. ViewCommand overrides nothing, and each other command sets one fixed mode without
 * checking state.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    /// <summary>
    /// This exported command takes all its behavior from CommandBase.
    /// </summary>
    [Export]
    internal class ViewCommand : CommandBase
    {
    }

    [Export]
    internal class ViewLargeIconCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            // Setting View applies immediately to the list manager's ListView and ignores the
            // command state.
            IoC.Resolve<ListManager>().ListView.View = System.Windows.Forms.View.LargeIcon;
        }
    }

    [Export]
    internal class ViewSmallIconCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().ListView.View = System.Windows.Forms.View.SmallIcon;
        }
    }

    [Export]
    internal class ViewListCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().ListView.View = System.Windows.Forms.View.List;
        }
    }

    [Export]
    internal class ViewDetailsCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            IoC.Resolve<ListManager>().ListView.View = System.Windows.Forms.View.Details;
        }
    }

    [Export]
    internal class ViewTileCommand : CommandBase
    {
        public override void Execute(CommandState state)
        {
            // Tile is the last of the five modes set in this file.
            IoC.Resolve<ListManager>().ListView.View = System.Windows.Forms.View.Tile;
        }
    }
}
