/*
 * Reuses CSharpRuleConfiguration's two directory settings unchanged under a separate type.
 */
namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class ExtensionRuleConfiguration : CSharpRuleConfiguration
    {
        #region Constructors

        public ExtensionRuleConfiguration()
        {
        }

        #endregion Constructors
    }
}
