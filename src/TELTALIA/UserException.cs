/*
 * An exception carrying a read-only list of messages for the user. Each string constructor puts
 * its single message in that list, and the sequence constructor copies the given messages. The
 * parameterless constructor leaves UserMessages null.
 */
using System;
using System.Collections.Generic;

namespace TELTALIA
{
    public class UserException : Exception
    {
        public IReadOnlyCollection<string> UserMessages { get; private set; }

        public UserException(IEnumerable<string> userMessages)
        {
            // Copies the sequence, so later changes to the source do not show here; Message keeps
            // the base default text.
            this.UserMessages = new List<string>(userMessages).AsReadOnly();
        }

        public UserException() : base()
        {
        }

        public UserException(string message) : base(message)
        {
            var m = new List<string>();
            m.Add(message);
            this.UserMessages = m.AsReadOnly();
        }

        public UserException(string message, Exception inner) : base(message, inner)
        {
            var m = new List<string>();
            m.Add(message);
            this.UserMessages = m.AsReadOnly();
        }
    }
}
