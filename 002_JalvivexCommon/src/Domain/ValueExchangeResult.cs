/*
 * Immutable pair of the value a Wrapper held before an update and the value it stored, returned by
 * the factory overload of Wrapper.ExchangeValue.
 */
namespace Jalvivex.Common.Domain
{
    public struct ValueExchangeResult<T> where T : class
    {
        private readonly T oldValue;

        private readonly T newValue;

        public ValueExchangeResult(T oldValue, T newValue)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public T OldValue
        {
            get { return oldValue; }
        }

        public T NewValue
        {
            get { return newValue; }
        }
    }
}
