/*
 * Generic Low/High/Increment settings shared by the numeric and date generators, built on the
 * sequential flag and seed. T must be comparable so setters can detect equality without knowing
 * the concrete type.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal abstract class MinMaxGeneratorParameters<T> : SeqGeneratorParameters
        where T : IComparable<T>
    {
        private const int DefaultIncrement = 1;

        private int m_increment;
        private T m_high;
        private T m_low;

        public int Increment { get { return this.m_increment; } set { if (this.m_increment != value) { this.m_increment = value; this.NotifyPropertyChanged(); } } }

        /// <summary>
        /// CompareTo returning 0 counts as equal, so no store and no event; Low and High are set
        /// independently, and no ordering between them is enforced here.
        /// </summary>
        public T High { get { return this.m_high; } set { if (0 != this.m_high.CompareTo(value)) { this.m_high = value; this.NotifyPropertyChanged(); } } }

        public T Low { get { return this.m_low; } set { if (0 != this.m_low.CompareTo(value)) { this.m_low = value; this.NotifyPropertyChanged(); } } }

        public MinMaxGeneratorParameters()
        {
            this.Increment = DefaultIncrement;
        }
    }
}
