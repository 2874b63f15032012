namespace TELRARA.Framework.Service.Adapters.FileStore
{
  using TELRARA.Framework.Service.Adapters.Interfaces;
  using TELRARA.Framework.Util;

	/// <summary>
	/// Provides temporary file storage.
	/// </summary>
	public class TemporaryFileStoreAdapterProvider : ITemporaryFileStoreAdapterProvider
	{
		/// <summary>
		/// Gets or sets the base directory.
		/// </summary>
		/// <value>The base directory.</value>
		protected string BaseDirectory { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TemporaryFileStoreAdapterProvider"/> class.
		/// </summary>
		/// <param name="baseDirectory">The base directory.</param>
		public TemporaryFileStoreAdapterProvider(string baseDirectory)
		{
			// Checked once here because Create hands this same directory to every adapter it
			// builds.
			ValidationHelper.ValidateNotNullString(baseDirectory, "baseDirectory");
			BaseDirectory = baseDirectory;
		}

		#region " Implementation of ITemporaryFileStoreAdapterProvider "

		/// <summary>
		/// Creates the specified configuration adapter.
		/// </summary>
		/// <param name="configurationAdapter">The configuration adapter.</param>
		/// <returns></returns>
    public ITemporaryFileStoreAdapter Create(IConfigurationAdapter configurationAdapter)
    {
      // Each call returns a new adapter over the one base directory given to the constructor, so
      // all adapters from one provider share it.
      return new TemporaryFileStoreAdapter(BaseDirectory);
    }

    #endregion
	}
}
