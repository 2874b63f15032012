// Stand-in for Spring.Core (Spring.NET), which no registry serves: the application context built from the "spring" config section.
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using Spring.Core.IO;
using Spring.Objects.Factory.Xml;

namespace Spring.Context.Support
{
    /// <summary>
    /// Holds the application context described by the config section "spring/context":
    /// one object container over every &lt;resource uri="..."/&gt; listed there, in order (a later definition of a name wins).
    /// </summary>
    public static class ContextRegistry
    {
        private static readonly object sync = new object();
        private static IApplicationContext context;

        public static IApplicationContext GetContext()
        {
            lock (sync)
            {
                if (context == null)
                {
                    XmlNode section = ConfigurationManager.GetSection("spring/context") as XmlNode;
                    if (section == null)
                    {
                        throw new ConfigurationErrorsException("The configuration section 'spring/context' is missing (declare it with type 'Spring.Context.Support.ContextHandler, Spring.Core').");
                    }

                    List<IResource> resources = new List<IResource>();
                    foreach (XmlNode node in section.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element && node.LocalName == "resource")
                        {
                            resources.Add(new UriResource(((XmlElement)node).GetAttribute("uri")));
                        }
                    }

                    context = new XmlApplicationContext(resources);
                }

                return context;
            }
        }

        private sealed class XmlApplicationContext : XmlObjectFactory, IApplicationContext
        {
            public XmlApplicationContext(IEnumerable<IResource> resources)
                : base(resources)
            {
            }
        }
    }
}
