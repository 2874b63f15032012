// Stand-in for Spring.Core (Spring.NET), which no registry serves: the resources a context's <resource uri="..."/> names.
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Xml;

namespace Spring.Core.IO
{
    /// <summary>
    /// A resource named by uri: config://section/path or file://path (relative to the application base directory).
    /// </summary>
    internal class UriResource : IResource
    {
        private readonly string uri;

        public UriResource(string uri)
        {
            this.uri = uri;
        }

        public string Description
        {
            get { return "resource '" + uri + "'"; }
        }

        public Stream InputStream
        {
            get
            {
                if (uri.StartsWith("config://", StringComparison.OrdinalIgnoreCase))
                {
                    string sectionName = uri.Substring("config://".Length);
                    XmlNode section = ConfigurationManager.GetSection(sectionName) as XmlNode;
                    if (section == null)
                    {
                        throw new ConfigurationErrorsException("The configuration section '" + sectionName + "' is missing or has no XML section handler.");
                    }

                    return new MemoryStream(Encoding.UTF8.GetBytes(section.OuterXml));
                }

                string path = uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? uri.Substring("file://".Length) : uri;
                return File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
            }
        }
    }
}
