/*
 * Base type for every ribbon button: the manager creates one control per subclass, refreshes it
 * from CanExecute and IsChecked, and invokes ExecuteAsync on click.
 */
using System.Threading.Tasks;
using RibbonLib;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal abstract class RibbonCommand
    {
        /// <summary>
        /// Sort key for state refreshes; the manager updates lower values first.
        /// </summary>
        public virtual int Priority
        {
            get { return 0; }
        }

        public abstract RibbonCommandKind Kind { get; }

        public virtual bool IsChecked
        {
            get { return false; }
        }

        public virtual BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            // The ribbon command id is the numeric value of Kind.
            return new RibbonButton(ribbon, (uint)this.Kind);
        }

        public abstract bool CanExecute();

        public virtual void Execute()
        {
        }

        /// <summary>
        /// Runs Execute synchronously, then returns an already completed task.
        /// </summary>
        public virtual Task ExecuteAsync()
        {
            this.Execute();
            return Task.WhenAll();
        }
    }
}
