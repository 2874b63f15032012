using TELRARA.QUAVABEX.Common.Domain.Model;
using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in command validation.
    /// </summary>
    public class InvalidDataCommandException : Exception
    {
        /// <summary>
        /// Gets/Sets the data command.
        /// </summary>
        /// <value>Returns the data command.</value>
        public DataCommand Command { get; private set; }

        /// <summary>
        /// Constructor for the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        public InvalidDataCommandException(DataCommand command)
        {
            // No message is passed to the base, so the default exception message is used. The
            // command is only available through Command.
            Command = command;
        }
    }
}
