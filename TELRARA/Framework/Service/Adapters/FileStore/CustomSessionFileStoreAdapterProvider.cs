using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Adapters.FileStore
{
    /// <summary>
    /// <see cref="ITemporaryFileStoreAdapterProvider"/> implementation 
    /// that creates <see cref="TemporaryFileStoreAdapter"/> instances.
    /// </summary>
    public class CustomSessionFileStoreAdapterProvider : ITemporaryFileStoreAdapterProvider
    {
        /// <summary>
        /// Configuration key for the session identifier.
        /// </summary>
        public const string SID_KEY = "FILE_STORE_SID";

        /// <summary>
        /// Base directory.
        /// </summary>
        internal string BaseDirectory { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="baseDirectory">Base directory.</param>        
        public CustomSessionFileStoreAdapterProvider(string baseDirectory)
        {
            // The base directory is checked once here instead of on every Create call.
            ValidationHelper.ValidateNotNullString(baseDirectory, "baseDirectory");

            BaseDirectory = baseDirectory;
        }

        /// <summary>
        /// Returns file store adapter instance.
        /// </summary>
        /// <param name="configurationAdapter">Configuration adapter that may be helpful to initialize provider.</param>
        /// <returns>File store adapter.</returns>
        public ITemporaryFileStoreAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            // The configured value must be a string or null; any other type throws
            // InvalidCastException. configurationAdapter is dereferenced, so it must not be null.
            string sid = (string)configurationAdapter.GetConfiguration(SID_KEY);
            if (string.IsNullOrEmpty(sid))
            {
                // A missing or empty sid gets a new GUID with the dashes removed (32 hex
                // characters). Each such call therefore gets its own store.
                sid = Guid.NewGuid().ToString().Replace("-", "");
            }            

            // The same configured sid always maps to the same store under BaseDirectory.
            return new TemporaryFileStoreAdapter(BaseDirectory, sid);
        }
    }
}
