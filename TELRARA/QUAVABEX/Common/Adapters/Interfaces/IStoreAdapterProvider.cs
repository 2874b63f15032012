using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces
{
	/// <summary>
	/// Represents a storage adapter provider.
	/// </summary>
	public interface IStoreAdapterProvider
	{
		/// <summary>
		/// Creates the store adapter.
		/// </summary>
		/// <param name="config">The config.</param>
		/// <returns></returns>
		IStoreAdapter CreateStoreAdapter(IConfigurationAdapter config);
	}
}
