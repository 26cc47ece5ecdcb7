/*
 * Exception whose text is a LocalizedString. Message formats it on every read, while
 * LocalizedMessage returns the unformatted value.
 */
using System;

namespace Jalvivex.Common.Utils
{
    public abstract class LocalizedException : Exception
    {
        private readonly LocalizedString message;

        protected LocalizedException(LocalizedString message)
        {
            this.message = message;
        }

        public override string Message
        {
            // Null arguments become an empty array, because string.Format throws on a null
            // argument array.
            get { return string.Format(message.Format, message.Arguments ?? new object[0]); }
        }

        public LocalizedString LocalizedMessage
        {
            get { return message; }
        }
    }
}
