using System;

namespace TalraRo.TableXplorer.Hierarchy
{
    /// <summary>
    /// Subclasses pass their string through the protected constructor, which stores it unchanged in
    /// Value, even if it is null.
    /// </summary>
    internal abstract class StringAttribute : Attribute
    {
        protected StringAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
