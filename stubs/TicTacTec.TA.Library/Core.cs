// Stand-in for TicTacTec.TA.Library (the TA-Lib C# port), which no registry serves: written from the
// calls in this repository. Contract: outputs are written from index 0, outBegIdx is the first input
// index with a value (startIdx raised to the lookback), outNBElement the count written; a Lookback
// returns the number of leading inputs consumed, or -1 for bad parameters.
using System;
using System.Linq;

namespace TicTacTec.TA.Library
{
    public partial class Core
    {
        public enum RetCode { Success, BadParam, OutOfRangeStartIndex, OutOfRangeEndIndex }

        public enum MAType { Sma, Ema, Wma, Dema, Tema, Trima, Kama, Mama, T3 }

        /// <summary>Checks the range, raises startIdx to the lookback and lets fill write the outputs for inputs s..e.</summary>
        private static RetCode Run(int startIdx, int endIdx, int lookback, double[][] inputs, double[][] outputs,
            out int outBegIdx, out int outNBElement, Action<int, int> fill) {
            outBegIdx = outNBElement = 0;
            if (startIdx < 0) return RetCode.OutOfRangeStartIndex;
            if (endIdx < startIdx) return RetCode.OutOfRangeEndIndex;
            if (lookback < 0 || inputs.Concat(outputs).Any(a => a == null)) return RetCode.BadParam;
            if (inputs.Any(a => endIdx >= a.Length)) return RetCode.OutOfRangeEndIndex;
            if (startIdx < lookback) startIdx = lookback;
            if (startIdx > endIdx) return RetCode.Success;
            if (outputs.Any(a => a.Length < endIdx - startIdx + 1)) return RetCode.BadParam;
            fill(startIdx, endIdx);
            outBegIdx = startIdx;
            outNBElement = endIdx - startIdx + 1;
            return RetCode.Success;
        }

        private static RetCode Run(int startIdx, int endIdx, int lookback, double[] inReal, double[] outReal,
            out int outBegIdx, out int outNBElement, Func<int, int, double[]> calc) =>
            Run(startIdx, endIdx, lookback, new[] { inReal }, new[] { outReal }, out outBegIdx, out outNBElement,
                (s, e) => calc(s, e).CopyTo(outReal, 0));

        /// <summary>The lookback when the period lies in min..100000, else -1.</summary>
        private static int Checked(int period, int min, int lookback) => period >= min && period <= 100000 ? lookback : -1;

        private static double[] Tail(double[] a, int n) => a[(a.Length - n)..];

        // Series helpers: each returns the values for inputs s..e, s being at or past its lookback.

        private static double[] SmaS(double[] x, int s, int e, int p) {
            var r = new double[e - s + 1];
            double sum = 0;
            for (int t = s - p + 1; t <= s; t++) sum += x[t];
            for (int t = s; t <= e; t++) {
                if (t > s) sum += x[t] - x[t - p];
                r[t - s] = sum / p;
            }
            return r;
        }

        private static double[] WmaS(double[] x, int s, int e, int p) {
            var r = new double[e - s + 1];
            double sum = 0, wsum = 0, div = p * (p + 1) / 2.0;
            for (int j = 1; j <= p; j++) { sum += x[s - p + j]; wsum += j * x[s - p + j]; }
            for (int t = s; t <= e; t++) {
                if (t > s) { wsum += p * x[t] - sum; sum += x[t] - x[t - p]; } // older inputs lose one weight each
                r[t - s] = wsum / div;
            }
            return r;
        }

        /// <summary>EMAs chained n deep (EMA of the EMA ...), each seeded with the SMA of its first p inputs; all cut to s..e.</summary>
        private static double[][] Emas(double[] x, int s, int e, int p, int n) {
            var r = new double[n][];
            double k = 2.0 / (p + 1);
            for (int i = 0; i < n; i++) {
                double[] src = i == 0 ? x : r[i - 1];
                int from = i == 0 ? s - (n - 1) * (p - 1) : p - 1, to = i == 0 ? e : src.Length - 1;
                var o = r[i] = new double[to - from + 1];
                double v = 0;
                for (int t = from - p + 1; t <= from; t++) v += src[t];
                o[0] = v /= p;
                for (int t = from + 1; t <= to; t++) o[t - from] = v += (src[t] - v) * k;
            }
            return r.Select(a => Tail(a, e - s + 1)).ToArray();
        }

        /// <summary>Kaufman's adaptive MA: efficiency ratio over p changes, fast 2 / slow 30, seeded with the input before s.</summary>
        private static double[] KamaS(double[] x, int s, int e, int p) {
            var r = new double[e - s + 1];
            double fast = 2.0 / 3, slow = 2.0 / 31, noise = 0, v = x[s - 1];
            for (int t = s - p + 1; t <= s; t++) noise += Math.Abs(x[t] - x[t - 1]);
            for (int t = s; t <= e; t++) {
                if (t > s) noise += Math.Abs(x[t] - x[t - 1]) - Math.Abs(x[t - p] - x[t - p - 1]);
                double change = Math.Abs(x[t] - x[t - p]), er = noise <= change ? 1 : change / noise, sc = er * (fast - slow) + slow;
                r[t - s] = v += (x[t] - v) * sc * sc;
            }
            return r;
        }

        /// <summary>Ehlers' MESA adaptive MA (fast limit 0.5, slow limit 0.05), warmed up over the 32 inputs before s.</summary>
        private static double[] MamaS(double[] x, int s, int e) {
            int s0 = s - 32, n = e - s0 + 1;
            double[] sm = new double[n], dt = new double[n], q1 = new double[n], i1 = new double[n], i2 = new double[n],
                q2 = new double[n], re = new double[n], im = new double[n], per = new double[n], ph = new double[n], r = new double[e - s + 1];
            double At(double[] a, int k) => k >= 0 ? a[k] : 0;
            double Ht(double[] a, int k) => (0.0962 * a[k] + 0.5769 * At(a, k - 2) - 0.5769 * At(a, k - 4) - 0.0962 * At(a, k - 6)) * (0.075 * At(per, k - 1) + 0.54);
            const double deg = 180 / Math.PI;
            double mama = x[s0];
            for (int k = 0; k < n; k++) {
                int t = s0 + k;
                sm[k] = k >= 3 ? (4 * x[t] + 3 * x[t - 1] + 2 * x[t - 2] + x[t - 3]) / 10 : x[t];
                dt[k] = Ht(sm, k);
                q1[k] = Ht(dt, k);
                i1[k] = At(dt, k - 3);
                double ji = Ht(i1, k), jq = Ht(q1, k);
                i2[k] = 0.2 * (i1[k] - jq) + 0.8 * At(i2, k - 1);
                q2[k] = 0.2 * (q1[k] + ji) + 0.8 * At(q2, k - 1);
                re[k] = 0.2 * (i2[k] * At(i2, k - 1) + q2[k] * At(q2, k - 1)) + 0.8 * At(re, k - 1);
                im[k] = 0.2 * (i2[k] * At(q2, k - 1) - q2[k] * At(i2, k - 1)) + 0.8 * At(im, k - 1);
                double prev = At(per, k - 1), pd = im[k] != 0 && re[k] != 0 ? 360 / (Math.Atan(im[k] / re[k]) * deg) : prev;
                pd = Math.Max(6, Math.Min(50, Math.Max(0.67 * prev, Math.Min(1.5 * prev, pd))));
                per[k] = 0.2 * pd + 0.8 * prev;
                ph[k] = i1[k] != 0 ? Math.Atan(q1[k] / i1[k]) * deg : At(ph, k - 1);
                double alpha = Math.Max(0.05, 0.5 / Math.Max(1, At(ph, k - 1) - ph[k]));
                mama += alpha * (x[t] - mama);
                if (t >= s) r[t - s] = mama;
            }
            return r;
        }

        private static int MaLookback(int p, MAType t) => !Enum.IsDefined(t) || p < 1 || p > 100000 ? -1 : p == 1 ? 0 : t switch {
            MAType.Dema => 2 * (p - 1), MAType.Tema => 3 * (p - 1), MAType.Kama => p, MAType.Mama => 32, MAType.T3 => 6 * (p - 1), _ => p - 1
        };

        /// <summary>The moving average of the given type; period 1 copies the input.</summary>
        private static double[] MaS(double[] x, int s, int e, int p, MAType type) {
            if (p == 1) return x[s..(e + 1)];
            double[][] m;
            switch (type) {
                case MAType.Sma: return SmaS(x, s, e, p);
                case MAType.Ema: return Emas(x, s, e, p, 1)[0];
                case MAType.Wma: return WmaS(x, s, e, p);
                case MAType.Kama: return KamaS(x, s, e, p);
                case MAType.Mama: return MamaS(x, s, e);
                case MAType.Trima: // SMA of an SMA: triangular weights 1, 2, .., 2, 1 over p inputs
                    int n1 = p / 2 + 1, n2 = p - n1 + 1;
                    return SmaS(SmaS(x, s - n2 + 1, e, n1), n2 - 1, e - s + n2 - 1, n2);
                case MAType.Dema:
                    m = Emas(x, s, e, p, 2);
                    return m[0].Select((v, i) => 2 * v - m[1][i]).ToArray();
                case MAType.Tema:
                    m = Emas(x, s, e, p, 3);
                    return m[0].Select((v, i) => 3 * v - 3 * m[1][i] + m[2][i]).ToArray();
                default: // T3, volume factor 0.7
                    const double a = 0.7;
                    m = Emas(x, s, e, p, 6);
                    return m[5].Select((v, i) => -a * a * a * v + (3 * a * a + 3 * a * a * a) * m[4][i]
                        + (-6 * a * a - 3 * a - 3 * a * a * a) * m[3][i] + (1 + 3 * a + a * a * a + 3 * a * a) * m[2][i]).ToArray();
            }
        }

        /// <summary>Highest (sign 1) or lowest (sign -1) input over the p inputs ending at each of s..e.</summary>
        private static double[] Extreme(double[] x, int s, int e, int p, int sign) {
            var r = new double[e - s + 1];
            int at = -1;
            for (int t = s; t <= e; t++) {
                if (at <= t - p) { at = t - p + 1; for (int j = at + 1; j <= t; j++) if (sign * x[j] >= sign * x[at]) at = j; }
                else if (sign * x[t] >= sign * x[at]) at = t;
                r[t - s] = x[at];
            }
            return r;
        }

        private static double[] TrS(double[] h, double[] l, double[] c, int s, int e) =>
            Enumerable.Range(s, e - s + 1).Select(t => Math.Max(h[t], c[t - 1]) - Math.Min(l[t], c[t - 1])).ToArray();

        /// <summary>DX for inputs s..e from Wilder-smoothed +DM, -DM and TR (plain sums over the first p - 1 bars); an undefined DX repeats the last one.</summary>
        private static double[] DxS(double[] h, double[] l, double[] c, int s, int e, int p) {
            var r = new double[e - s + 1];
            double pdm = 0, mdm = 0, tr = 0, dx = 0;
            for (int t = s - p + 1; t <= e; t++) {
                double up = h[t] - h[t - 1], dn = l[t - 1] - l[t];
                if (t >= s) { pdm -= pdm / p; mdm -= mdm / p; tr -= tr / p; }
                pdm += up > 0 && up > dn ? up : 0;
                mdm += dn > 0 && dn > up ? dn : 0;
                tr += Math.Max(h[t], c[t - 1]) - Math.Min(l[t], c[t - 1]);
                if (t < s) continue;
                if (tr != 0 && pdm + mdm != 0) dx = 100 * Math.Abs(pdm - mdm) / (pdm + mdm); // +DI and -DI share the 100 / TR factor
                r[t - s] = dx;
            }
            return r;
        }

        /// <summary>Wilder smoothing: the first value is the mean of the first p inputs, then v = (v * (p - 1) + x) / p.</summary>
        private static double[] Wilder(double[] x, int p) {
            var r = new double[x.Length - p + 1];
            double v = r[0] = x.Take(p).Average();
            for (int i = p; i < x.Length; i++) r[i - p + 1] = v = (v * (p - 1) + x[i]) / p;
            return r;
        }
    }
}
