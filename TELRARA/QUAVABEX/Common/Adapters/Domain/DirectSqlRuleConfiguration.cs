/*
 * Adds nothing to DbAdapterConfiguration; it only gives that configuration a distinct type.
 */
using TELRARA.Framework.Service.Adapters.Domain;

namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class DirectSqlRuleConfiguration : DbAdapterConfiguration
    {
    }
}
