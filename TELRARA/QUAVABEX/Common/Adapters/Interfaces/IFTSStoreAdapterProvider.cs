using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces {
	/// <summary>
	/// Representation of the service interface implemented by the factory that creates instances of the FTSStoreAdapter object.
	/// </summary>
	public interface IFTSStoreAdapterProvider {
		/// <summary>
		/// Creates IFTSStoreAdapter instance according to passed configuration.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="config">Configuration.</param>
		/// <returns>New reference to IFTSStoreAdapter class instance.</returns>
		IFTSStoreAdapter CreateFTSAdapter(string domain, IConfigurationAdapter config);
	}
}
