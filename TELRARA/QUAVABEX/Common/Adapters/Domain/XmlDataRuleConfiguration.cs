/*
 * An empty configuration type that carries no settings.
 */
namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class XmlDataRuleConfiguration
    {
    }
}
