/*
 * Validates named double arrays passed in by subclasses and records their shared length. The
 * constructor checks entries in list order, so Length comes from the first array; LookupArrayList
 * lets subclasses pass key and array pairs.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform
{
    using System;
    using System.Collections.Generic;

    //General indicator input
    public abstract class AbstractIndicatorInOutPoints
    {
        private readonly int length;

        public int Length { get { return length; } }

        //Check input data. All lines should be same size
        protected AbstractIndicatorInOutPoints(LookupArrayList points)
        {
            // An empty list sets nothing, leaving Length at zero.
            bool setLen = false;
            foreach (KeyValuePair<string, double[]> p in points)
            {
                if (p.Value == null)
                {
                    // The entry's key becomes the exception's parameter name.
                    throw new ArgumentNullException(p.Key);
                }

                if (!setLen)
                {
                    setLen = true;
                    length = p.Value.Length;
                    continue;
                }

                // For example, arrays of lengths 10, 10 and 9 throw on the third entry.
                if (length != p.Value.Length)
                {
                    throw new ArgumentException("Parameters length mismatch.");
                }
            }
        }

        protected class LookupArrayList : List<KeyValuePair<string, double[]>>
        {
            public void Add(string key, double[] values)
            {
                Add(new KeyValuePair<string, double[]>(key, values));
            }
        }
    }
}
