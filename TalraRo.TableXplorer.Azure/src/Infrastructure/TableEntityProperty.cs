/*
 * A named, typed value on a table entity. The name is required and cannot be changed, and equality
 * and hashing use the name alone, so two properties with the same name but different values or
 * types are equal.
 */
using System;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    [Serializable]
    internal class TableEntityProperty : IEquatable<TableEntityProperty>
    {
        public TableEntityProperty(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                // An empty name is rejected with ArgumentNullException, just like null.
                throw new ArgumentNullException("name");
            }
            this.Name = name;
        }

        public string Name { get; private set; }
        
        public EntityPropertyType Type { get; set; }
        
        public object Value { get; set; }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is TableEntityProperty)
            {
                return this.Equals((TableEntityProperty)obj);
            }
            return base.Equals(obj);
        }

        public bool Equals(TableEntityProperty other)
        {
            if (other == null)
            {
                return false;
            }
            // The comparison is case-sensitive, so "Name" and "name" are different properties.
            return String.Equals(this.Name, other.Name, StringComparison.CurrentCulture);
        }
    }
}
