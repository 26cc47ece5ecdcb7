/*
 * Holds the low average day volume list in memory in the same way. An update stores the list
 * reference and the time before it raises Updated. Until the first update, the list is empty and
 * the time is DateTime's default.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Risks.MarketState
{
    public class DummyLowAverageDayVolumeListManager : ILowAverageDayVolumeListManager
    {
        public event EventHandler Updated;

        private IList<string> _lowAdvList = new List<string>();

        private DateTime _lastTime;

        public void UpdateLowAdvList(IList<string> lowAdvList, DateTime time)
        {
            _lastTime = time;
            _lowAdvList = lowAdvList;
            Updated?.Invoke(this, new EventArgs());
        }

        public IList<string> GetList()
            => _lowAdvList;

        public DateTime GetCurrentListUploadTime()
            => _lastTime;
    }
}
