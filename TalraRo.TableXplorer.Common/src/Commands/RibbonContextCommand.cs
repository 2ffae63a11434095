namespace TalraRo.TableXplorer.Common.Commands
{
    /// <summary>
    /// A command of a table form's ribbon: it finds the form's managers through the form (the
    /// context).
    /// </summary>
    public abstract class RibbonContextCommand : CommandBase
    {
        protected T GetInstance<T>(object context) where T : class
        {
            return IoC.GetInstance<T>(context);
        }
    }
}
