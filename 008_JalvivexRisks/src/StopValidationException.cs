/*
 * Exception with no message or data of its own beyond the base Exception.
 */
using System;

namespace Jalvivex.Risks
{
    public class StopValidationException : Exception
    {
        public StopValidationException()
        {
        }
    }
}
