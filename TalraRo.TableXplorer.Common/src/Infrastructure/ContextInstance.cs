namespace TalraRo.TableXplorer.Common.Infrastructure
{
    /// <summary>
    /// A per-form manager: SetContext registers it under its form, and GetInstance finds the
    /// form's other managers.
    /// </summary>
    public abstract class ContextInstance
    {
        public object Context { get; private set; }

        public virtual void SetContext(object context)
        {
            Context = context;
            IoC.RegisterInstance(context, this);
        }

        protected T GetInstance<T>() where T : class
        {
            return IoC.GetInstance<T>(Context);
        }
    }
}
