/*
 * Exception type that carries only a message, or a message plus the inner exception that caused
 * it.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc
{
    using System;

    public class IndicatorCalculationException : Exception
    {
        public IndicatorCalculationException(string message) : base(message) { }

        public IndicatorCalculationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
