using System.Collections.Generic;

namespace TalraRo.Updater
{
    /// <summary>
    /// The values shared by the pages of one update wizard.
    /// </summary>
    internal class PropertyBag
    {
        private readonly Dictionary<Property, object> values = new Dictionary<Property, object>();

        /// <summary>
        /// Starts a new wizard with an empty bag.
        /// </summary>
        public void Initialize()
        {
            lock (values)
                values.Clear();
        }

        public object Get(Property property)
        {
            object value;
            lock (values)
                return values.TryGetValue(property, out value) ? value : null;
        }

        public T Get<T>(Property property)
        {
            return (T)Get(property);
        }

        public void Set(Property property, object value)
        {
            lock (values)
                values[property] = value;
        }

        public void Remove(Property property)
        {
            lock (values)
                values.Remove(property);
        }
    }
}
