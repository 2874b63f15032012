// Stand-in for Spring.Core (Spring.NET), which no registry serves: the handlers of the "spring/context" and "spring/objects" config sections.
using System.Configuration;
using System.Xml;

namespace Spring.Context.Support
{
    /// <summary>
    /// Handler of "spring/context": gives the section's XML, read by ContextRegistry.
    /// </summary>
    public class ContextHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }

    /// <summary>
    /// Handler of "spring/objects": gives the section's XML, read through the resource config://spring/objects.
    /// </summary>
    public class DefaultSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}
