/*
 * Holds command adapter type names as strings; the property has no default and is null until
 * assigned.
 */
using System.Collections.Generic;

namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class RuleAdapterConfiguration
    {
        #region Properties

        private IEnumerable<string> commandContextTypesField;
        public IEnumerable<string> CommandAdapterTypes { get { return commandContextTypesField; } set { commandContextTypesField = value; } }

        #endregion Properties
    }
}
