using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in command execution
    /// </summary>
    public class DataCommandTypeNotSupportedException : Exception
    {
        /// <summary>
        /// Command type
        /// </summary>
        public System.Data.CommandType CommandType { get; set; }

        /// <summary>
        /// Constructor for the domain
        /// </summary>
        /// <param name="commandType">The command type.</param>
        public DataCommandTypeNotSupportedException(System.Data.CommandType commandType)
            : base(FormatMessage(commandType))
        {
            // The enum value is kept as well as being embedded in the message.
            CommandType = commandType;
        }

        /// <summary>
        /// Formats the message.
        /// </summary>
        /// <param name="commandType">The command type.</param>
        /// <returns>Returns a formated message with the specified command type.</returns>
        private static string FormatMessage(System.Data.CommandType commandType)
        {
            // The enum is formatted by name. For example, CommandType.TableDirect gives "Command
            // type 'TableDirect' not supported".
            return string.Format("Command type '{0}' not supported", commandType);
        }
    }
}
