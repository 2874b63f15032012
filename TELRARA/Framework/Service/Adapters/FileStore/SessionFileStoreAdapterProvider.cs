using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Adapters.FileStore
{
    /// <summary>
    /// <see cref="ITemporaryFileStoreAdapterProvider"/> implementation 
    /// that creates <see cref="TemporaryFileStoreAdapter"/> instances.
    /// </summary>
    public class SessionFileStoreAdapterProvider : ITemporaryFileStoreAdapterProvider
    {        
        /// <summary>
        /// Base directory.
        /// </summary>
        internal string BaseDirectory { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="baseDirectory">Base directory.</param>        
        public SessionFileStoreAdapterProvider(string baseDirectory)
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
            // configurationAdapter is never read, so it may be null. Every call gets a fresh
            // 32-hex-character id and therefore a separate store.
            return new TemporaryFileStoreAdapter(BaseDirectory, Guid.NewGuid().ToString().Replace("-", ""));
        }
    }
}
