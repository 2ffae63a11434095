/*
 * Holds one reference that callers replace atomically. Swap passes the field by reference to the
 * static Ref.Swap helper, and TrySwapIfStillCurrent does a single compare-and-exchange.
 */
using System;
using System.Threading;

namespace DryIoc
{
    public sealed class Ref<T> where T : class
    {
        private T _value;

        public T Value
        {
            get { return _value; }
        }

        public Ref(T initialValue = null)
        {
            _value = initialValue;
        }

        public T Swap(Func<T, T> getNewValue)
        {
            return Ref.Swap(ref _value, getNewValue);
        }

        public bool TrySwapIfStillCurrent(T currentValue, T newValue)
        {
            // CompareExchange returns the previous value, so equality with currentValue means the
            // new value was stored.
            return Interlocked.CompareExchange(ref _value, newValue, currentValue) == currentValue;
        }
    }
}
