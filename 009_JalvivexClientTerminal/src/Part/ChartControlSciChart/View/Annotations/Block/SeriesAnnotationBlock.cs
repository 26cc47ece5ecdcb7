using System;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block
{
    /// <summary>
    /// Defines annotation block that should receive annotation view models in series order, i.e., input series start with a specific index, and the annotation list starts with the same index
    /// </summary>
    public class SeriesAnnotationBlock: ZIndexMaintainingAnnotationBlock
    {
        public SeriesAnnotationBlock(int zIndexOffset) : base(zIndexOffset) {}

        /// <summary>
        /// Inserts <param name="viewModel"/> in front of the Series, and behind all the next, in the proper position
        /// </summary>
        public void InsertAnnotationBefore(ISeriesAnnotationViewModel viewModel, ISeriesViewModel greaterSeries)
        {
            // Linear search by reference; the new item takes the position of the first matching
            // series and pushes it and everything after it one place back.
            for (var i = 0; i < ItemCollection.Count; i++)
            {
                if (ReferenceEquals(((ISeriesAnnotationViewModel)ItemCollection[i]).Series, greaterSeries))
                {
                    ItemCollection.Insert(i, viewModel);
                    return;
                }
            }
            // Thrown when the given series has no annotation in this block.
            throw new InvalidOperationException("We couldn't find given series view model in the items.");
        }
    }
}
