// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// Ranges, small helpers and commands; drawing does nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using SciChart.Core.Extensions;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; }
        IComparable Max { get; }
        DoubleRange AsDoubleRange();
    }

    /// <summary>A closed range; two ranges are equal when their type and bounds are.</summary>
    public abstract class Range<T> : IRange where T : IComparable
    {
        protected Range(T min, T max) { Min = min; Max = max; }
        public T Min { get; }
        public T Max { get; }
        IComparable IRange.Min => Min;
        IComparable IRange.Max => Max;
        public DoubleRange AsDoubleRange() => new DoubleRange(Min.ToDouble(), Max.ToDouble());
        public override bool Equals(object obj) => obj is Range<T> r && r.GetType() == GetType() && Equals(r.Min, Min) && Equals(r.Max, Max);
        public override int GetHashCode() => HashCode.Combine(GetType(), Min, Max);
        public override string ToString() => Min + " - " + Max;
    }

    public class IndexRange : Range<int>
    {
        public IndexRange(int min, int max) : base(min, max) { }
        public int Diff => Max - Min;
    }

    public class DoubleRange : Range<double>
    {
        public DoubleRange(double min, double max) : base(min, max) { }
        public double Diff => Max - Min;
    }

    public class DateRange : Range<DateTime>
    {
        public DateRange(DateTime min, DateTime max) : base(min, max) { }
    }
}

namespace SciChart.Core.Extensions
{
    public static class ComparableExtensions
    {
        /// <summary>Numbers as they are, dates and time spans as ticks.</summary>
        public static double ToDouble(this IComparable value) => value switch
        {
            DateTime d => d.Ticks,
            TimeSpan t => t.Ticks,
            _ => Convert.ToDouble(value, CultureInfo.InvariantCulture)
        };

        public static bool IsZero(this TimeSpan value) => value == TimeSpan.Zero;
    }

    public static class ListExtensions
    {
        /// <summary>Removes every item that matches.</summary>
        public static void RemoveWhere<T>(this IList<T> list, Func<T, bool> match)
        {
            for (int i = list.Count - 1; i >= 0; i--)
                if (match(list[i]))
                    list.RemoveAt(i);
        }
    }
}

namespace SciChart.Charting.Common.Extensions
{
    public enum SearchMode { Exact }
}

namespace SciChart.Charting.Common.Databinding
{
    using SciChart.Data.Model;

    /// <summary>Reads "min,max" as a DoubleRange.</summary>
    public class StringToDoubleRangeTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string s))
                return base.ConvertFrom(context, culture, value);
            var parts = s.Split(',');
            return new DoubleRange(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}

namespace SciChart.Charting.Common.Helpers
{
    public class ActionCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public ActionCommand(Action execute, Func<bool> canExecute = null) { this.execute = execute; this.canExecute = canExecute; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute();
        public void Execute(object parameter) => execute?.Invoke();
    }
}

namespace SciChart.Core.Utility
{
    /// <summary>Debug trace of the chart; writes to System.Diagnostics.Debug.</summary>
    public class SciChartDebugLogger
    {
        public static SciChartDebugLogger Instance { get; } = new SciChartDebugLogger();
        public void WriteLine(string format, params object[] args) => System.Diagnostics.Debug.WriteLine(format, args);
    }
}

namespace SciChart
{
    internal static class Dp
    {
        public static DependencyProperty Register<TOwner, T>(string name, T defaultValue = default, PropertyChangedCallback changed = null) =>
            DependencyProperty.Register(name, typeof(T), typeof(TOwner), new PropertyMetadata(defaultValue, changed));
    }
}
