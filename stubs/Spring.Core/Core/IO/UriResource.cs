// Stand-in for Spring.Core (Spring.NET), which no registry serves: the resources a context's <resource uri="..."/> names.
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Spring.Core.IO
{
    /// <summary>
    /// A resource named by uri: config://section/path, file://path (relative to the application base directory)
    /// or assembly://AssemblyName/Namespace/FileName (a manifest resource).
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

                if (uri.StartsWith("assembly://", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = uri.Substring("assembly://".Length).Split('/');
                    if (parts.Length != 3)
                    {
                        throw new ArgumentException("Expected assembly://AssemblyName/Namespace/FileName, got '" + uri + "'.");
                    }

                    Stream stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1] + "." + parts[2]);
                    if (stream == null)
                    {
                        throw new FileNotFoundException("No manifest resource for '" + uri + "'.");
                    }

                    return stream;
                }

                string path = uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? uri.Substring("file://".Length) : uri;
                if (path.StartsWith("~/"))
                {
                    path = path.Substring(2);
                }

                return File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
            }
        }
    }
}
