/*
 * Defines a history provider as a data provider that also exposes the settings object it was
 * given.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Threading.Tasks;

namespace Jalvivex.Common.Data.Generic.Provider;

/// <summary>
/// TSettings is covariant, so a provider with derived settings also serves where base settings are
/// expected.
/// </summary>
public interface IHistoryDataProvider<out TSettings>
    where TSettings : IDataProviderSettings
{
    TSettings Settings { get; }
}

/// <summary>
/// Data provider of TDataPoint points created with TSettings.
/// </summary>
public interface IHistoryDataProvider<TX, TDataPoint, out TSettings>
    : IDataProvider<TX, TDataPoint>, IHistoryDataProvider<TSettings>
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
    where TSettings : IDataProviderSettings
{
}
