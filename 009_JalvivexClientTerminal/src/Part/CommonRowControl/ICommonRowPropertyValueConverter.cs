/*
 * Converts a value, given a parameter, into another untyped object.
 */
using System;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    internal interface ICommonRowPropertyValueConverter
    {
        object Convert(object value, object parameter);
    }
}
