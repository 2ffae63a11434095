using System.Text;
using System.Collections;

namespace System
{
    /// <summary>
    /// Contains a factory method for <see cref="Tuple{T1,T2}" />.
    /// </summary>
    public static class Tuple
    {
        /// <summary>
        /// Creates a new <see cref="Tuple{T1,T2}" />.
        /// </summary>
        /// <typeparam name="T1">The type of the first component of the tuple.</typeparam>
        /// <typeparam name="T2">The type of the second component of the tuple.</typeparam>
        /// <param name="item1">The value of the first component of the tuple.</param>
        /// <param name="item2">The value of the second component of the tuple.</param>
        /// <returns>A tuple that contains the specified values.</returns>
        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Tuple<T1, T2>(item1, item2);
        }
    }

    /// <summary>
    /// Represents a 2-tuple, or pair.
    /// </summary>
    /// <typeparam name="T1">The type of the first component of the tuple.</typeparam>
    /// <typeparam name="T2">The type of the second component of the tuple.</typeparam>
    public sealed class Tuple<T1, T2> : ITuple
    {
        /// <summary>
        /// Readonly fields mean the pair's component references never change after construction, so
        /// its hash stays stable while it is used as a key.
        /// </summary>
        private readonly T1 _item1;
        private readonly T2 _item2;

        /// <summary>
        /// Gets the value of the first component of the tuple.
        /// </summary>
        /// <value>The value of the first component of the tuple.</value>
        public T1 Item1
        {
            get { return _item1; }
        }

        /// <summary>
        /// Gets the value of the second component of the tuple.
        /// </summary>
        /// <value>The value of the second component of the tuple.</value>
        public T2 Item2
        {
            get { return _item2; }
        }

        /// <summary>
        /// The arity reported through ITuple; always 2 for a pair.
        /// </summary>
        int ITuple.Size
        {
            get { return 2; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tuple{T1,T2}" /> class.
        /// </summary>
        /// <param name="item1">The value of the first component of the tuple.</param>
        /// <param name="item2">The value of the second component of the tuple.</param>
        public Tuple(T1 item1, T2 item2)
        {
            _item1 = item1;
            _item2 = item2;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to the current 
        /// <see cref="T:System.Object" />.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with the current 
        /// <see cref="T:System.Object" />.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object" /> is equal to the current 
        /// <see cref="T:System.Object" />; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            Tuple<T1, T2> other = obj as Tuple<T1, T2>;
            // The check uses object.Equals, so two null components count as equal. A tuple with
            // different generic arguments fails the "as" cast and is never equal.
            return other != null
                   && object.Equals(other.Item1, Item1)
                   && object.Equals(other.Item2, Item2);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            // Null components hash to 0, which keeps hashing consistent with Equals treating nulls
            // as equal. For example, h1 = 1 and h2 = 2 give ((1 << 5) + 1) ^ 2 = 33 ^ 2 = 35.
            int h1 = _item1 != null ? _item1.GetHashCode() : 0;
            int h2 = _item2 != null ? _item2.GetHashCode() : 0;

            // the following is copied from System.Tuple and improves the
            // distribution of the hash code (compared to a simple XOR)
            return ((h1 << 5) + h1) ^ h2;
        }

        /// <summary>
        /// The comparer is ignored. Hashing always uses each component's own GetHashCode.
        /// </summary>
        int ITuple.GetHashCode(IEqualityComparer ignored)
        {
            return GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current 
        /// <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // This seeds the builder with the opening parenthesis, and ITuple.ToString appends the
            // rest. A pair of 1 and "abc" gives "(1, abc)".
            return ((ITuple)this).ToString(new StringBuilder().Append('('));
        }

        string ITuple.ToString(StringBuilder sb)
        {
            // StringBuilder appends nothing for a null component, so a pair of nulls renders as
            // "(, )".
            return sb.Append(_item1).Append(", ")
                     .Append(_item2).Append(')')
                     .ToString();
        }
    }
}
