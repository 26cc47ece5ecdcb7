// Stand-in for TicTacTec.TA.Library (the TA-Lib C# port), which no registry serves: written from the
// calls in this repository. The functions the indicator providers call, each with its lookback.
using System;
using System.Linq;

namespace TicTacTec.TA.Library
{
    public partial class Core
    {
        /// <summary>
        /// TA-Lib reads an optInTimePeriod of int.MinValue as a request for its default period of
        /// 30. Here that value fails the range check, so this returns -1 and Sma returns BadParam.
        /// </summary>
        public static int SmaLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        public static RetCode Sma(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, SmaLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => SmaS(inReal, s, e, optInTimePeriod));

        /// <summary>
        /// TA-Lib adds the EMA unstable period, set through Core.SetUnstablePeriod, to this
        /// lookback. This stub has no such setting, so the lookback is always the one for an
        /// unstable period of 0, and Ema outputs start that much earlier than TA-Lib's would with a
        /// nonzero setting.
        /// </summary>
        public static int EmaLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        public static RetCode Ema(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, EmaLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => MaS(inReal, s, e, optInTimePeriod, MAType.Ema));

        public static int DemaLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, 2 * (optInTimePeriod - 1));

        public static RetCode Dema(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, DemaLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => MaS(inReal, s, e, optInTimePeriod, MAType.Dema));

        public static int WmaLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        public static RetCode Wma(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, WmaLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => WmaS(inReal, s, e, optInTimePeriod));

        public static int KamaLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod);

        public static RetCode Kama(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, KamaLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => KamaS(inReal, s, e, optInTimePeriod));

        /// <summary>
        /// TA-Lib also adds the RSI unstable period to this lookback. Without that setting here,
        /// the first output is always the one seeded from the plain averages of the first
        /// optInTimePeriod changes.
        /// </summary>
        public static int RsiLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod);

        /// <summary>Wilder's RSI: gains and losses averaged over the first p changes, then Wilder-smoothed; 0 when both are 0.</summary>
        public static RetCode Rsi(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, RsiLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => {
                int p = optInTimePeriod;
                double[] d = Enumerable.Range(s - p + 1, e - s + p).Select(t => inReal[t] - inReal[t - 1]).ToArray();
                double[] up = Wilder(d.Select(v => Math.Max(v, 0)).ToArray(), p), down = Wilder(d.Select(v => Math.Max(-v, 0)).ToArray(), p);
                // TA-Lib treats a gain-plus-loss sum that lies within 1e-8 of zero as zero and
                // outputs 0 for it. This stub outputs 0 only when the sum is exactly 0, so a tiny
                // nonzero sum still gives a ratio.
                return up.Select((g, i) => g + down[i] != 0 ? 100 * g / (g + down[i]) : 0).ToArray();
            });

        public static int MomLookback(int optInTimePeriod) => Checked(optInTimePeriod, 1, optInTimePeriod);

        public static RetCode Mom(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, MomLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement,
                (s, e) => Enumerable.Range(s, e - s + 1).Select(t => inReal[t] - inReal[t - optInTimePeriod]).ToArray());

        public static int MaxLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        public static RetCode Max(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, MaxLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => Extreme(inReal, s, e, optInTimePeriod, 1));

        public static int MinLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        public static RetCode Min(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, MinLookback(optInTimePeriod), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => Extreme(inReal, s, e, optInTimePeriod, -1));

        /// <summary>optInNbDev is not used by the variance, as in TA-Lib.</summary>
        public static int VarianceLookback(int optInTimePeriod, double optInNbDev) => Checked(optInTimePeriod, 1, optInTimePeriod - 1);

        /// <summary>Population variance: mean of the squares minus the squared mean.</summary>
        public static RetCode Variance(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, double optInNbDev, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, VarianceLookback(optInTimePeriod, optInNbDev), inReal, outReal, out outBegIdx, out outNBElement, (s, e) => VarS(inReal, s, e, optInTimePeriod));

        private static double[] VarS(double[] x, int s, int e, int p) {
            double[] mean = SmaS(x, s, e, p), sq = SmaS(x.Select(v => v * v).ToArray(), s, e, p);
            return mean.Select((m, i) => sq[i] - m * m).ToArray();
        }

        public static int StdDevLookback(int optInTimePeriod, double optInNbDev) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        /// <summary>Square root of the population variance times optInNbDev; 0 where the variance is not positive.</summary>
        public static RetCode StdDev(int startIdx, int endIdx, double[] inReal, int optInTimePeriod, double optInNbDev, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, StdDevLookback(optInTimePeriod, optInNbDev), inReal, outReal, out outBegIdx, out outNBElement,
                (s, e) => VarS(inReal, s, e, optInTimePeriod).Select(v => v > 0 ? Math.Sqrt(v) * optInNbDev : 0).ToArray());

        public static int AvgPriceLookback() => 0;

        public static RetCode AvgPrice(int startIdx, int endIdx, double[] inOpen, double[] inHigh, double[] inLow, double[] inClose, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, 0, new[] { inOpen, inHigh, inLow, inClose }, new[] { outReal }, out outBegIdx, out outNBElement,
                (s, e) => { for (int t = s; t <= e; t++) outReal[t - s] = (inOpen[t] + inHigh[t] + inLow[t] + inClose[t]) / 4; });

        public static int TrueRangeLookback() => 1;

        /// <summary>The larger of high and previous close less the smaller of low and previous close.</summary>
        public static RetCode TrueRange(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, 1, new[] { inHigh, inLow, inClose }, new[] { outReal }, out outBegIdx, out outNBElement,
                (s, e) => TrS(inHigh, inLow, inClose, s, e).CopyTo(outReal, 0));

        public static int AtrLookback(int optInTimePeriod) => Checked(optInTimePeriod, 1, optInTimePeriod);

        /// <summary>Wilder-smoothed true range, starting from the mean of the first p true ranges.</summary>
        public static RetCode Atr(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, AtrLookback(optInTimePeriod), new[] { inHigh, inLow, inClose }, new[] { outReal }, out outBegIdx, out outNBElement,
                (s, e) => Wilder(TrS(inHigh, inLow, inClose, s - optInTimePeriod + 1, e), optInTimePeriod).CopyTo(outReal, 0));

        public static int DxLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod);

        public static RetCode Dx(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, DxLookback(optInTimePeriod), new[] { inHigh, inLow, inClose }, new[] { outReal }, out outBegIdx, out outNBElement,
                (s, e) => DxS(inHigh, inLow, inClose, s, e, optInTimePeriod).CopyTo(outReal, 0));

        public static int AdxLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, 2 * optInTimePeriod - 1);

        /// <summary>Wilder-smoothed DX, starting from the mean of the first p DX values.</summary>
        public static RetCode Adx(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, AdxLookback(optInTimePeriod), new[] { inHigh, inLow, inClose }, new[] { outReal }, out outBegIdx, out outNBElement,
                (s, e) => Wilder(DxS(inHigh, inLow, inClose, s - optInTimePeriod + 1, e, optInTimePeriod), optInTimePeriod).CopyTo(outReal, 0));

        public static int CciLookback(int optInTimePeriod) => Checked(optInTimePeriod, 2, optInTimePeriod - 1);

        /// <summary>(TP - SMA(TP)) / (0.015 * mean deviation) for the typical price TP = (H + L + C) / 3; 0 when the deviation is 0.</summary>
        public static RetCode Cci(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, CciLookback(optInTimePeriod), new[] { inHigh, inLow, inClose }, new[] { outReal }, out outBegIdx, out outNBElement, (s, e) => {
                int p = optInTimePeriod;
                double Tp(int t) => (inHigh[t] + inLow[t] + inClose[t]) / 3;
                for (int t = s; t <= e; t++) {
                    double avg = Enumerable.Range(t - p + 1, p).Average(Tp), dev = Enumerable.Range(t - p + 1, p).Average(j => Math.Abs(Tp(j) - avg));
                    outReal[t - s] = dev != 0 ? (Tp(t) - avg) / (0.015 * dev) : 0;
                }
            });

        public static int SarLookback(double optInAcceleration, double optInMaximum) => optInAcceleration >= 0 && optInMaximum >= 0 ? 1 : -1;

        /// <summary>
        /// Parabolic SAR. The first trend is short when the low fell further than the high rose on the first bar, else long.
        /// The factor starts at optInAcceleration (at most optInMaximum) and grows by it on each new extreme up to optInMaximum.
        /// </summary>
        public static RetCode Sar(int startIdx, int endIdx, double[] inHigh, double[] inLow, double optInAcceleration, double optInMaximum, out int outBegIdx, out int outNBElement, double[] outReal) =>
            Run(startIdx, endIdx, SarLookback(optInAcceleration, optInMaximum), new[] { inHigh, inLow }, new[] { outReal }, out outBegIdx, out outNBElement, (s, e) => {
                double[] h = inHigh, l = inLow;
                double step = Math.Min(optInAcceleration, optInMaximum), af = step, fall = l[s - 1] - l[s];
                bool isLong = !(fall > 0 && fall > h[s] - h[s - 1]);
                double ep = isLong ? h[s] : l[s], sar = isLong ? l[s - 1] : h[s - 1];
                for (int t = s; t <= e; t++) {
                    int q = Math.Max(t - 1, s); // SAR may not enter the range of this bar and the one before it
                    double Bound(double v) => isLong ? Math.Min(v, Math.Min(l[q], l[t])) : Math.Max(v, Math.Max(h[q], h[t]));
                    if (isLong ? l[t] <= sar : h[t] >= sar) { // reversal: SAR jumps to the old extreme
                        isLong = !isLong;
                        sar = Bound(ep);
                        af = step;
                        ep = isLong ? h[t] : l[t];
                    } else if (isLong ? h[t] > ep : l[t] < ep) {
                        ep = isLong ? h[t] : l[t];
                        af = Math.Min(af + step, optInMaximum);
                    }
                    outReal[t - s] = sar;
                    sar = Bound(sar + af * (ep - sar));
                }
            });

        public static int MacdLookback(int optInFastPeriod, int optInSlowPeriod, int optInSignalPeriod) =>
            Checked(optInFastPeriod, 2, 0) < 0 || Checked(optInSlowPeriod, 2, 0) < 0 ? -1
                : Checked(optInSignalPeriod, 1, Math.Max(optInFastPeriod, optInSlowPeriod) - 1 + optInSignalPeriod - 1);

        /// <summary>MACD = EMA(fast) - EMA(slow) (the longer period is the slow one), signal = EMA of MACD, hist = MACD - signal.</summary>
        public static RetCode Macd(int startIdx, int endIdx, double[] inReal, int optInFastPeriod, int optInSlowPeriod, int optInSignalPeriod,
            out int outBegIdx, out int outNBElement, double[] outMACD, double[] outMACDSignal, double[] outMACDHist) =>
            Run(startIdx, endIdx, MacdLookback(optInFastPeriod, optInSlowPeriod, optInSignalPeriod), new[] { inReal }, new[] { outMACD, outMACDSignal, outMACDHist },
                out outBegIdx, out outNBElement, (s, e) => {
                    int sig = optInSignalPeriod, from = s - sig + 1;
                    double[] fast = Emas(inReal, from, e, Math.Min(optInFastPeriod, optInSlowPeriod), 1)[0], slow = Emas(inReal, from, e, Math.Max(optInFastPeriod, optInSlowPeriod), 1)[0];
                    double[] macd = fast.Select((v, i) => v - slow[i]).ToArray(), signal = Emas(macd, sig - 1, macd.Length - 1, sig, 1)[0];
                    for (int i = 0; i < signal.Length; i++) {
                        outMACD[i] = macd[i + sig - 1];
                        outMACDSignal[i] = signal[i];
                        outMACDHist[i] = outMACD[i] - signal[i];
                    }
                });

        public static int StochLookback(int optInFastK_Period, int optInSlowK_Period, MAType optInSlowK_MAType, int optInSlowD_Period, MAType optInSlowD_MAType) {
            int k = MaLookback(optInSlowK_Period, optInSlowK_MAType), d = MaLookback(optInSlowD_Period, optInSlowD_MAType);
            return k < 0 || d < 0 ? -1 : Checked(optInFastK_Period, 1, optInFastK_Period - 1 + k + d);
        }

        /// <summary>Fast %K = 100 * (C - lowest low) / (highest high - lowest low) over fastK bars (0 on a flat range); slow %K is its MA, slow %D the MA of slow %K.</summary>
        public static RetCode Stoch(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, int optInFastK_Period, int optInSlowK_Period, MAType optInSlowK_MAType,
            int optInSlowD_Period, MAType optInSlowD_MAType, out int outBegIdx, out int outNBElement, double[] outSlowK, double[] outSlowD) =>
            Run(startIdx, endIdx, StochLookback(optInFastK_Period, optInSlowK_Period, optInSlowK_MAType, optInSlowD_Period, optInSlowD_MAType),
                new[] { inHigh, inLow, inClose }, new[] { outSlowK, outSlowD }, out outBegIdx, out outNBElement, (s, e) => {
                    int k = MaLookback(optInSlowK_Period, optInSlowK_MAType), d = MaLookback(optInSlowD_Period, optInSlowD_MAType), from = s - k - d;
                    double[] hh = Extreme(inHigh, from, e, optInFastK_Period, 1), ll = Extreme(inLow, from, e, optInFastK_Period, -1);
                    double[] fastK = hh.Select((h, i) => h != ll[i] ? 100 * (inClose[from + i] - ll[i]) / (h - ll[i]) : 0).ToArray();
                    double[] slowK = MaS(fastK, k, fastK.Length - 1, optInSlowK_Period, optInSlowK_MAType);
                    double[] slowD = MaS(slowK, d, slowK.Length - 1, optInSlowD_Period, optInSlowD_MAType);
                    Tail(slowK, slowD.Length).CopyTo(outSlowK, 0);
                    slowD.CopyTo(outSlowD, 0);
                });
    }
}
