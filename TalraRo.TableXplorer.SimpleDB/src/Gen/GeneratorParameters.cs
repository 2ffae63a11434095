/*
 * Base for the generator settings classes: holds the random Seed, raises PropertyChanged when a
 * setting changes, and names the generator and designer types that use the settings. Subclass
 * setters share one pattern: they store the value and call NotifyPropertyChanged only when it
 * differs from the current one.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal abstract class GeneratorParameters
    {
        private int m_seed;

        public event EventHandler<EventArgs> PropertyChanged;

        public int Seed { get { return this.m_seed; } set { if (this.m_seed != value) { this.m_seed = value; this.NotifyPropertyChanged(); } } }

        protected virtual void OnNotifyPropertyChanged(EventArgs e)
        {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from causing a null invocation.
            EventHandler<EventArgs> handler = this.PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        public void NotifyPropertyChanged()
        {
            this.OnNotifyPropertyChanged(EventArgs.Empty);
        }

        public abstract Type GetGeneratorType();

        public abstract Type GetDesignerType();

        /// <summary>
        /// Returns null when this object is not a T, so callers must match the type they ask for.
        /// </summary>
        public T As<T>()
            where T : GeneratorParameters
        {
            return this as T;
        }
    }
}
