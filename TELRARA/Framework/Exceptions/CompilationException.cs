using System;
using System.CodeDom.Compiler;

namespace TELRARA.Framework.Exceptions
{
    /// <summary>
    /// Thrown when source code does not compile.
    /// </summary>
    public class CompilationException : Exception
    {
        /// <summary>
        /// Holds the collection as given. It is not checked for null.
        /// </summary>
        public CompilerErrorCollection Errors { get; private set; }

        public CompilationException(string message, CompilerErrorCollection errors)
            : base(message)
        {
            Errors = errors;
        }
    }
}
