/*
 * Holds one reference that threads replace without locks. ExchangeValue swaps in a new value
 * unconditionally, while the factory overload retries a compare-and-swap until its computed value
 * replaces the exact value it was computed from.
 */
using System;
using System.Threading;

namespace Jalvivex.Common.Domain
{
    public class Wrapper<T> where T : class
    {
        private T value;

        public Wrapper(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
        }

        public T ExchangeValue(T newValue)
        {
            return Interlocked.Exchange(ref value, newValue);
        }

        /// <summary>
        /// The factory can run several times under contention, so it should have no side effects.
        /// On a class-constrained T, == compares references, so any other object stored meanwhile
        /// causes a retry.
        /// </summary>
        public ValueExchangeResult<T> ExchangeValue(Func<T, T> updateValueFactory)
        {
            T read = value, write;
            do
            {
                write = updateValueFactory(read);
                T prior = Interlocked.CompareExchange(ref value, write, read);
                if (prior == read)
                {
                    return new ValueExchangeResult<T>(read, write);
                }

                read = prior;
            }
            while (true);

        }
    }
}
