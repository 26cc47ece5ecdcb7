/*
 * Describes a provider request as a Type together with its settings.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Provider;

public interface IDataProviderParameters
{
    Type Type { get; }
    IDataProviderSettings Settings { get; }
}
