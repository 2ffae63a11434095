/*
 * Two class-level attributes that each carry a name, one for a hierarchy icon and one for a
 * bitmap. A subclass does not inherit its base's value.
 */
using System;

namespace TalraRo.TableXplorer.Hierarchy
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class HierarchyIconAttribute : StringAttribute
    {
        public HierarchyIconAttribute(string name) : base(name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class HierarchyBitmapAttribute : StringAttribute
    {
        public HierarchyBitmapAttribute(string name) : base(name)
        {
        }
    }
}
