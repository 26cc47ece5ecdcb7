/*
 * Wraps one value array, available both as Indicator and under the name "indicator" in the base
 * lookup, as the input of an indicator calculation. Copy moves a block of slots into another
 * object of this type.
 */
using System;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints
{
    public class SingleIndicatorInPoints : AbstractIndicatorInPoints
    {
        private readonly double[] indicator;

        public SingleIndicatorInPoints(double[] indicator)
            : base(new LookupArrayList
            {
                { "indicator", indicator }
            })
        {
            this.indicator = indicator;
        }


        public double[] Indicator => indicator;

        /// <summary>
        /// A target of another type makes the cast throw. The range must fit both arrays.
        /// </summary>
        public override void Copy(int fromIndex, AbstractIndicatorInPoints destInPoints, int destIndex, int length)
        {
            Array.Copy(indicator, fromIndex, ((SingleIndicatorInPoints) destInPoints).indicator, destIndex, length);
        }
    }
}
