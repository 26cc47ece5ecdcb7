/*
 * Holds the display form of an amount. A nonzero amount strictly between -1 and 1 is stored
 * multiplied by 100, with IsHundredth set. Any other amount is stored unchanged.
 */
using System;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.Money
{

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class MoneyViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Protected, so callers must go through Create and receive the proxy built by the creator.
        /// </summary>
        protected MoneyViewModel() {
        }

        public static MoneyViewModel Create() {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<MoneyViewModel>();
        }

        public virtual double? Money { get; protected set; }

        public virtual bool IsHundredth { get; protected set; }

        /// <summary>
        /// For -0.5: abs is 0.5, so Money becomes -50 and IsHundredth becomes true. For null: abs
        /// is 0, so Money stays null and the flag is false. For 1: the amount is stored as 1.
        /// </summary>
        public void UpdateMoney(double? newMoney) {
            var abs = Math.Abs(newMoney ?? 0);
            var isHundredth = abs > 0 && abs < 1;
            Money = isHundredth ? newMoney*100 : newMoney;

            if (IsHundredth != isHundredth)
                IsHundredth = isHundredth;
        }
    }

}
