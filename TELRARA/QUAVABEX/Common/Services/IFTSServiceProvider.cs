using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Services {
	/// <summary>
	/// Service provider interface	that creates instances of the FTSService object.
	/// </summary>
	public interface IFTSServiceProvider {
		/// <summary>
		/// Creates IFTSService instance according to passed configuration.
		/// </summary>
		/// <param name="configurationAdapter">Configuration.</param>
		/// <returns>New reference to IFTSService interface instance.</returns>
		IFTSService Create(IConfigurationAdapter configurationAdapter);
	}
}
