/*
 * Callbacks the level 2 form view makes into its owner, for sending the current order, ticker and
 * quantity focus, setting the quantity and handing over a new level 2 control.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    public interface ILevel2FormObserver: IDynamicCaptionWindow
    {
        void SendCurrentOrder();
        bool IsTickerInputFocused { get; }
        void FocusTickerInput(char? appendChar = null);

        bool IsQtyFocused { get; }
        /// <summary>
        /// The parameter focus defaults to true and selectAll defaults to false, so SetQty(100,
        /// units) focuses the field without selecting its text.
        /// </summary>
        void SetQty(int newQty, SizeUnits units, bool focus = true, bool selectAll = false);
        void NewLevel2ControlReady(object newControl);
    }
}
