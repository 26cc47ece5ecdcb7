/*
 * Pairs a MajorMarkets value with a free string in EnumAndStringItem, and EnumAndStringList holds
 * such pairs. TypeDescriptor-based conversion of both types goes through their named converters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalvivex.Config.Enums;

namespace Jalvivex.Config.Custom
{
    [TypeConverter(typeof(EnumAndStringItemConverter))]
    public class EnumAndStringItem
    {
        public MajorMarkets Market { get; set; }
        public string String { get; set; }
    }

    [TypeConverter(typeof(EnumAndStringListConverter))]
    public class EnumAndStringList : List<EnumAndStringItem>
    {
    }
}
