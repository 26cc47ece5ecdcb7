/*
 * An exception type whose only constructor takes a message and passes it to Exception.
 */
using System;

namespace Jalvivex.ClientApi.Data
{
    public class DataSubscriptionError : Exception
    {
        #region Constructors

        public DataSubscriptionError(string message)
            : base(message)
        {
        }
        #endregion
    }
}
