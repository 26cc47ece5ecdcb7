/*
 * Exception for a user id that was not found; the id is kept in Name and in the message.
 */
using System;

namespace Jalvivex.Risks
{
    public class UnknownUserException : Exception
    {
        public UnknownUserException(string userId) : base("Unknown user " + userId)
        {
            Name = userId;
        }

        public string Name { get; private set; }
    }
}
