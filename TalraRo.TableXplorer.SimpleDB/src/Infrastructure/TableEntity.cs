/*
 * Holds one item as a name plus a list of named property entries, where a name may repeat so one
 * property can carry several values. Both lists are created on first access, so callers never see
 * them as null. Name lookups use current-culture comparison, and two entities are equal when their
 * ItemName values match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    [Serializable]
    internal class TableEntity
    {
        private List<TableEntityProperty> m_properties;
        public List<TableEntityProperty> Properties
        {
            get
            {
                if (m_properties == null)
                {
                    m_properties = new List<TableEntityProperty>();
                }

                return m_properties;
            }
        }

        private List<TableEntityProperty> m_removedProperties;
        public List<TableEntityProperty> RemovedProperties
        {
            get
            {
                if (m_removedProperties == null)
                {
                    m_removedProperties = new List<TableEntityProperty>();
                }

                return m_removedProperties;
            }
        }

        public string ItemName
        {
            get;
            set;
        }

        public TableEntity() { }

        public TableEntity(string itemName)
            : this()
        {
            ItemName = itemName;
        }

        /// <summary>
        /// Empty names are rejected as well as null. The result is a deferred query, so it reflects
        /// the list as it stands when enumerated.
        /// </summary>
        public IEnumerable<TableEntityProperty> GetProperties(string property)
        {
            if (string.IsNullOrEmpty(property))
            {
                throw new ArgumentNullException("property");
            }

            return Properties.Where(x => string.Equals(x.Name, property, StringComparison.CurrentCulture));
        }

        public ILookup<string, TableEntityProperty> GetLookup()
        {
            return Properties.ToLookup(x => x.Name, x => x, StringComparer.CurrentCulture);
        }

        /// <summary>
        /// For example, two entries named "color" give a count of 2, so this returns true.
        /// </summary>
        public bool HasMultipleValues(string property)
        {
            return GetProperties(property).Count() > 1;
        }

        /// <summary>
        /// Replaces ItemName and Properties from the source, but leaves RemovedProperties as it
        /// was.
        /// </summary>
        public void Assign(TableEntity entity)
        {
            ItemName = entity.ItemName;

            Properties.Clear();
            Properties.AddRange(entity.Properties);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var item = obj as TableEntity;
            if (item == null)
            {
                return false;
            }

            // Properties are ignored, so entities with the same name but different values are
            // equal.
            return ItemName == item.ItemName;
        }

        public override string ToString()
        {
            return string.Format("itemName():{0}", ItemName);
        }

        public override int GetHashCode()
        {
            if (ItemName == null)
            {
                return base.GetHashCode();
            }

            // A non-null name hashes by its value, in line with Equals.
            return ItemName.GetHashCode();
        }
    }
}
