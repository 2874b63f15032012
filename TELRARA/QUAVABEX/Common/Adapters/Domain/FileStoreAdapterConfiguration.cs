/*
 * Extends the empty StoreAdapterConfiguration with a base directory that must be passed to the
 * constructor and cannot be reassigned from outside the class.
 */
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class FileStoreAdapterConfiguration : StoreAdapterConfiguration
    {
        #region Properties

        private string baseDirField;
        public string BaseDir { get { return baseDirField; } private set { baseDirField = value; } }

        #endregion Properties

        #region Constructors

        public FileStoreAdapterConfiguration(string baseDir)
        {
            ValidationHelper.ValidateNotNullString(baseDir, "baseDir");

            this.BaseDir = baseDir;
        }

        #endregion Constructors
    }
}
