namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    /// <summary>
    /// Created once per raised event and passed to each subscriber in turn.
    /// </summary>
    public class RaisedEventArgs
    {
        private readonly IEvent raisedEvent;
        private readonly IEventContext context;

        public RaisedEventArgs(IEvent raisedEvent, IEventContext context)
        {
            this.raisedEvent = raisedEvent;
            this.context = context;
        }

        /// <summary>
        /// Null is not checked, so it may be null if the caller passed null.
        /// </summary>
        public IEvent RaisedEvent
        {
            get
            {
                return this.raisedEvent;
            }
        }

        public IEventContext Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Event can set this to True to "consume" this event.
        /// Otherwise event is assumed to be unhandled and may be used by other subscribers.
        /// </summary>
        public bool Handled { get; set; }
    }
}
