/*
 * Base classes for generator settings objects. Each setter stores a new value only when it differs
 * from the current one and then raises PropertyChanged, so listeners hear only about real changes.
 * Concrete subclasses name their generator type and designer type through the two abstract
 * methods. Further down the chain come a sequential flag, then a typed low/high range with an
 * integer step, or a maximum length, and each layer keeps the same change-then-notify pattern.
 */
using System;


namespace TalraRo.AzureXplorer.Gen
{
    public abstract class GeneratorParameters
    {
        private int _Seed;

        public int Seed
        {
            get { return _Seed; }
            set
            {
                if (_Seed != value)
                {
                    _Seed = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public abstract Type GetGeneratorType();

        public abstract Type GetDesignerType();

        /// <summary>
        /// Returns this object cast to the requested parameters type, or null when it is not that
        /// type; callers that use the result without checking will throw.
        /// </summary>
        public T As<T>() where T : GeneratorParameters
        {
            return this as T;
        }

        public event EventHandler<EventArgs> PropertyChanged;

        protected virtual void OnNotifyPropertyChanged(EventArgs e)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke.
            EventHandler<EventArgs> handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        public void NotifyPropertyChanged()
        {
            OnNotifyPropertyChanged(EventArgs.Empty);
        }
    }

    public abstract class SeqGeneratorParameters : GeneratorParameters
    {
        private bool _IsSequential;

        public bool IsSequential
        {
            get { return _IsSequential; }
            set
            {
                if (_IsSequential != value)
                {
                    _IsSequential = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }

    public abstract class MinMaxGeneratorParameters<T> : SeqGeneratorParameters
        where T : System.IComparable<T>
    {
        private const int DefaultIncrement = 1;

        private int _Increment;
        private T _High;
        private T _Low;

        public int Increment
        {
            get { return _Increment; }
            set
            {
                if (_Increment != value)
                {
                    _Increment = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public T High
        {
            get { return _High; }
            set
            {
                // With the value types used here, the field starts at its default, so setting High
                // to that default value raises no notification.
                if (_High.CompareTo(value) != 0)
                {
                    _High = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public T Low
        {
            get { return _Low; }
            set
            {
                if (_Low.CompareTo(value) != 0)
                {
                    _Low = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Sets Increment through the property so the step defaults to 1; no outside handler can be
        /// attached yet, so the notification reaches nobody.
        /// </summary>
        public MinMaxGeneratorParameters()
        {
            Increment = DefaultIncrement;
        }
    }

    public abstract class VariableLengthGeneratorParameters : GeneratorParameters
    {
        private const int DefaultMaxLength = 8192;

        private int _MaxLength;

        public int MaxLength
        {
            get { return _MaxLength; }
            set
            {
                if (_MaxLength != value)
                {
                    _MaxLength = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public VariableLengthGeneratorParameters()
        {
            MaxLength = DefaultMaxLength;
        }
    }
}
