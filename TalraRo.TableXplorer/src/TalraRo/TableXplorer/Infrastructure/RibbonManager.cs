using DevExpress.XtraBars.Ribbon;

namespace TalraRo.TableXplorer.Infrastructure
{
    /// <summary>
    /// Holds the main window's ribbon for the parts that select its pages.
    /// </summary>
    internal class RibbonManager
    {
        public RibbonControl Ribbon { get; private set; }

        public void Initialize(RibbonControl ribbon)
        {
            Ribbon = ribbon;
        }
    }
}
