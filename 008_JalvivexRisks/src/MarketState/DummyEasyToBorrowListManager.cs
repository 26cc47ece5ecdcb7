/*
 * Holds an easy-to-borrow symbol list in memory. An update stores the given list reference and the
 * time, then raises Updated, so handlers that call GetList see the new list. Before any update,
 * GetList returns an empty list and the time is DateTime's default.
 */
using System;
using System.Collections.Generic;
// ReSharper disable RedundantDefaultMemberInitializer

namespace Jalvivex.Risks.MarketState
{
    public class DummyEasyToBorrowListManager : IEasyToBorrowListManager
    {
        public event EventHandler Updated;

        private IList<string> _easyToBorrow = new List<string>();

        private DateTime _lastTime;

        public void UpdateEasyToBorrowList(IList<string> easyToBorrow, DateTime time)
        {
            _lastTime = time;
            _easyToBorrow = easyToBorrow;
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public IList<string> GetList()
            => _easyToBorrow;

        public DateTime GetCurrentListUploadTime()
            => _lastTime;
    }
}
