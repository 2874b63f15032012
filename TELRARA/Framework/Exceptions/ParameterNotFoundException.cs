using System;

namespace TELRARA.Framework.Exceptions
{
    /// <summary>
    /// Thrown when a parameter is not in a collection.
    /// </summary>
    public class ParameterNotFoundException : Exception
    {
        public string Name { get; private set; }

        /// <summary>
        /// The message embeds the name, which is also kept for callers.
        /// </summary>
        public ParameterNotFoundException(string name)
            : base(string.Format("Parameter '{0}' not found.", name))
        {
            Name = name;
        }
    }
}
