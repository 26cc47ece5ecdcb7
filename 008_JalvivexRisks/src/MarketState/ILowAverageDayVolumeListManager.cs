/*
 * Exposes a list of strings, its upload time, and an event raised on update.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Risks.MarketState
{
    public interface ILowAverageDayVolumeListManager
    {
        event EventHandler Updated;
        IList<string> GetList();
        DateTime GetCurrentListUploadTime();
    }
}
