using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces {
	/// <summary>
	/// Representation of the service interface implemented by the factory that creates instances of the FTSAdapter object.
	/// </summary>
	public interface IFTSAdapterProvider {
		/// <summary>
		/// Creates IFTSAdapter instance according to passed configuration.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="config">Configuration.</param>
		/// <returns>New reference to IFTSAdapter class instance.</returns>
		IFTSAdapter CreateFTSAdapter(string domain, IConfigurationAdapter config);
	}
}
