using SciChart.Core.Utility.Mouse;
using Point = System.Windows.Point;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    /// <summary>
    /// Mouse args that keep the real master flag after IsMaster has been overridden.
    /// </summary>
    public class SnappingCursorModifierMouseArgs : ModifierMouseArgs
    {
        /// <summary>
		/// Gets or sets the flag indicating the old master/slave state.
		/// </summary>
        public bool OldIsMaster
        {
            get;
            set;
        }
        
        /// <summary>
        /// Initializes the new instance of the <see cref="SnappingCursorModifierMouseArgs"/> class.
        /// </summary>
        /// <param name="mousePoint">The mouse position.</param>
        /// <param name="mouseButtons">The mouse buttons.</param>
        /// <param name="modifier">The mouse modifier.</param>
        /// <param name="wheelDelta">The mouse wheel delta.</param>
        /// <param name="isMaster">The flag indicating master or slave state.</param>
        /// <param name="master">The master modifier instance.</param>
        /// <param name="oldIsMaster">The flag indicatin old master/slave state</param>
        public SnappingCursorModifierMouseArgs(Point mousePoint, MouseButtons mouseButtons, MouseModifier modifier, int wheelDelta, bool isMaster, bool oldIsMaster, IReceiveMouseEvents master = null)
            : base(mousePoint, mouseButtons, modifier, wheelDelta, isMaster, master)
        {
            // Kept apart from IsMaster so code receiving forced master args can still tell the
            // true origin.
            OldIsMaster = oldIsMaster;
        }
    }
}
