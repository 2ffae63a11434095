namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A page of a collection response.
    /// </summary>
    /// <typeparam name="T">The type contained in the collection.</typeparam>
    /// <remarks>Implements <see cref="IList{T}" />.</remarks>
    internal class CollectionPage<T> : IList<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionPage{T}"/> class.
        /// </summary>
        public CollectionPage()
        {
            // The default constructor starts with an empty, writable list. This is the form a
            // deserializer creates before it adds items.
            this.CurrentPage = new List<T>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionPage{T}"/> class.
        /// </summary>
        /// <param name="currentPage">The current page.</param>
        public CollectionPage(IList<T> currentPage)
        {
            // The list passed in is held by reference, not copied, so changes made through either
            // one are seen by both. A null list makes every member below throw.
            this.CurrentPage = currentPage;
        }

        /// <summary>
        /// Gets the current page of contents.
        /// </summary>
        public IList<T> CurrentPage { get; private set; }

        /// <summary>
        /// Determines the index of a specific item in the collection.
        /// </summary>
        /// <param name="item">The item to locate.</param>
        public int IndexOf(T item)
        {
            // Every member forwards to CurrentPage, so the behaviour and exceptions for bad
            // indexes or read-only lists are those of the wrapped list.
            return this.CurrentPage.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the collection.</param>
        public void Insert(int index, T item)
        {
            this.CurrentPage.Insert(index, item);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            this.CurrentPage.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the <typeparamref name="T"/> at the specified index.
        /// </summary>
        public T this[int index]
        {
            // An index must be from 0 to Count - 1. An index outside that range throws from the
            // wrapped list.
            get { return this.CurrentPage[index]; }
            set { this.CurrentPage[index] = value; }
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">The object to add to the collection.</param>
        public void Add(T item)
        {
            // On a read-only wrapped list, such as an array, Add, Insert, Remove and Clear throw
            // NotSupportedException.
            this.CurrentPage.Add(item);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            this.CurrentPage.Clear();
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        public bool Contains(T item)
        {
            return this.CurrentPage.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from this collection. The Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            this.CurrentPage.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count
        {
            get { return this.CurrentPage.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            // This reports the wrapped list's flag. For a page built by the default constructor it
            // is always false.
            get { return this.CurrentPage.IsReadOnly; }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <returns>
        /// true if item was successfully removed from the collection; otherwise, false. This method also returns false if item is not found in the original collection.
        /// </returns>
        /// <param name="item">The object to remove from the collection.</param>
        public bool Remove(T item)
        {
            return this.CurrentPage.Remove(item);
        }

        /// <summary>
        /// Retrieves an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates the current page only, not any later pages of the same collection.
            return this.CurrentPage.GetEnumerator();
        }

        /// <summary>
        /// Retrieves an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.CurrentPage.GetEnumerator();
        }

        /// <summary>
        /// Gets or sets a key/value object of additional data as defined by the service.
        /// </summary>
        /// <value>The additional data.</value>
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
