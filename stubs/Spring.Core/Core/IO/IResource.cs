// Stand-in for Spring.Core (Spring.NET), which no registry serves: the resource an object definition document is read from.
using System.IO;

namespace Spring.Core.IO
{
    /// <summary>
    /// A source of XML object definitions.
    /// </summary>
    public interface IResource
    {
        /// <summary>
        /// Opens a new stream over the resource's content.
        /// </summary>
        Stream InputStream { get; }

        /// <summary>
        /// Names the resource in error messages.
        /// </summary>
        string Description { get; }
    }
}
