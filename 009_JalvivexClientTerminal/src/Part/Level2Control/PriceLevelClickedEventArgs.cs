using System;
using System.Windows.Forms;

using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    /// <summary>
    /// Carries the clicked price level, the click, and the mouse button for one click.
    /// </summary>
    public class PriceLevelClickedEventArgs : EventArgs
    {
        private readonly IPriceLevelInfo priceLevel;
        private readonly IMouseClickEvent clickEvent;
        private readonly MouseButtons lastButton;

        public PriceLevelClickedEventArgs(
            IPriceLevelInfo priceLevel, 
            IMouseClickEvent clickEvent, 
            MouseButtons lastButton)
        {
            this.priceLevel = priceLevel;
            this.clickEvent = clickEvent;
            this.lastButton = lastButton;
        }

        /// <summary>
        /// Gets price level.
        /// </summary>
        public IPriceLevelInfo PriceLevel
        {
            get { return this.priceLevel; }
        }

        /// <summary>
        /// Gets click event.
        /// </summary>
        public IMouseClickEvent ClickEvent
        {
            get { return this.clickEvent; }
        }

        /// <summary>
        /// Gets last button.
        /// </summary>
        public MouseButtons LastButton
        {
            get { return this.lastButton; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether event was handled.
        /// </summary>
        public bool Handled { get; set; }
    }
}
