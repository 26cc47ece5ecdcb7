using System;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.RangeSelector
{

    /// <summary>
    /// Describes the selected range.
    /// </summary>
    public class SelectedRange
    {
        /// <summary>
        /// The empty.
        /// </summary>
        public static readonly SelectedRange Empty =
            new SelectedRange(null, null, SelectedRangeType.Empty);

        /// <summary>
        /// Bounds are untyped and may be null, as in Empty; callers cast them to whatever the
        /// selector works with.
        /// </summary>
        private readonly object from;
        private readonly object to;
        /// <summary>
        /// Set only in the constructor, so an instance, including the shared Empty, never changes
        /// after creation.
        /// </summary>
        private readonly SelectedRangeType rangeType;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedRange"/> class.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="rangeType">Type of the range.</param>
        public SelectedRange(object from, object to, SelectedRangeType rangeType) {
            this.from = from;
            this.to = to;
            this.rangeType = rangeType;
        }

        /// <summary>
        /// Gets from.
        /// </summary>
        /// <value>From.</value>
        public object From => from;

        /// <summary>
        /// Gets to.
        /// </summary>
        /// <value>To.</value>
        public object To => to;

        /// <summary>
        /// Gets the type of the range.
        /// </summary>
        /// <value>The type of the range.</value>
        public SelectedRangeType RangeType => rangeType;

        /// <summary>
        /// Null bounds print as empty text, so Empty shows as " ,  (Empty)".
        /// </summary>
        public override string ToString() {
            return $"{from} , {to} ({rangeType})";
        }
    }

}
