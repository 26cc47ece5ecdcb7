/*
 * Immutable send-order message pairing a text with a SendOrderMessageLevel. It derives from
 * AutoNotifyBaseClass, but both values are set once in the constructor and exposed only through
 * getters.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    public class SendOrderMessage : AutoNotifyBaseClass
    {
        private readonly string text;
        private readonly SendOrderMessageLevel level;

        public SendOrderMessage(string text, SendOrderMessageLevel level)
        {
            this.text = text;
            this.level = level;
        }

        public string Text
        {
            get
            {
                return text;
            }
        }

        public SendOrderMessageLevel Level
        {
            get
            {
                return level;
            }
        }
    }
}
