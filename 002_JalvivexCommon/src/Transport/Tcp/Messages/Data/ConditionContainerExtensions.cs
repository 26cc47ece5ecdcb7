using System;
using System.Linq;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    public static class ConditionContainerExtensions
    {
        /// <summary>
        /// These condition codes mark a Nasdaq print whose price is not taken as the last price.
        /// </summary>
        private static readonly char[] updatesLastPriceSometimes = {'O', 'P', 'Z'};

        private static readonly char[] doesntUpdateCumulativeVolume = {'M', 'Q'};

        /// <summary>
        /// This returns false only for a US market print whose trimmed condition contains O, P or Z.
        /// Every other market returns true. For example, the condition " P" gives false.
        /// </summary>
        public static bool DoesUpdateLastPriceSometimes(this IConditionContainer print, MajorMarkets market)
        {
            return
                IsCheckSuccessful(print, market,
                    condition => !condition.Any(x => updatesLastPriceSometimes.Contains(x)));
        }

        /// <summary>
        /// This returns false only for a US market print whose condition contains M or Q. An empty
        /// condition passes, because All on an empty string is true.
        /// </summary>
        public static bool DoesUpdateCumulativeVolume(this IConditionContainer print, MajorMarkets market)
        {
            return
                IsCheckSuccessful(print, market,
                    condition => condition.All(x => !doesntUpdateCumulativeVolume.Contains(x)));
        }

        /// <summary>
        /// For any market other than USMARKET, and for a null condition, the result is true without
        /// calling check. Callers turn that true into their own default.
        /// </summary>
        private static bool IsCheckSuccessful(IConditionContainer print, MajorMarkets market, Func<string, bool> check)
        {
            
            if (market == MajorMarkets.USMARKET)
            {
                if (print.Condition == null)
                {
                    return true;
                }
                return check(print.Condition.Trim());
            }
            return true;
        }
    }
}
