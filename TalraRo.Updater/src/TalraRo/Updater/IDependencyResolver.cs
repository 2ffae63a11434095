/*
 * Contract for looking up one instance, or all instances, of a requested type.
 */
using System.Collections.Generic;

namespace TalraRo.Updater
{
    public interface IDependencyResolver
    {
        T Resolve<T>();
        IEnumerable<T> ResolveAll<T>();
    }
}
