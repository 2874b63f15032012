using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Utility methods.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Normalizes the command name.
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <returns>Returns the normalized command name.</returns>
        public static string NormalizeCommandName(string commandName)
        {
            ValidationHelper.ValidateNotNullString(commandName, "commandName");
            // The name is returned unchanged after the null check. The file store uses the result
            // directly as a file name.
            return commandName;
        }
    }
}
