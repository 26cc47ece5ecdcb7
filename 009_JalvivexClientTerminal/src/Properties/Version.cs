/*
 * Holds the application's version number as a constant dotted string.
 */
using System;

namespace Jalvivex.ClientTerminal.Properties
{
    public static class Version
    {
        public const string Number = "4.3.0.31";
    }
}
