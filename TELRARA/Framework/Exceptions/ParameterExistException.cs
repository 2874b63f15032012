using System;

namespace TELRARA.Framework.Exceptions
{
    /// <summary>
    /// Thrown when a parameter of the same name is already in a collection.
    /// </summary>
    public class ParameterExistException : Exception
    {
        public string Name { get; private set; }

        /// <summary>
        /// The message embeds the name, which is also kept for callers.
        /// </summary>
        public ParameterExistException(string name)
            : base(string.Format("Parameter '{0}' already exists.", name))
        {
            Name = name;
        }
    }
}
