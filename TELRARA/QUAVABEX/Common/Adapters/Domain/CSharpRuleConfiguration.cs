/*
 * Holds two directory paths, a temporary directory and a common-libraries directory, as plain
 * settable strings with no defaults or validation.
 */
namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class CSharpRuleConfiguration
    {
        #region Properties

        private string tempDirField;
        public string TemporaryDir { get { return tempDirField; } set { tempDirField = value; } }

        private string commonLibsDirField;
        public string CommonLibsDir { get { return commonLibsDirField; } set { commonLibsDirField = value; } }

        #endregion Properties
    }
}
