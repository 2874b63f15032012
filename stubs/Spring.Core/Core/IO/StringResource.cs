// Stand-in for Spring.Core (Spring.NET), which no registry serves: a resource over text held in memory.
using System.IO;
using System.Text;

namespace Spring.Core.IO
{
    /// <summary>
    /// A resource whose content is the given string (UTF-8).
    /// </summary>
    public class StringResource : IResource
    {
        private readonly string content;

        public StringResource(string content)
        {
            this.content = content ?? string.Empty;
        }

        public Stream InputStream
        {
            get { return new MemoryStream(Encoding.UTF8.GetBytes(content)); }
        }

        public string Description
        {
            get { return "string resource"; }
        }
    }
}
