using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Services
{
	/// <summary>
	/// Interface of data service provider
	/// </summary>
	public interface IDataServiceProvider
	{
		/// <summary>
		/// Creates the service.
		/// </summary>
		/// <param name="configurationAdapter">The config.</param>
		/// <returns></returns>
		IDataService Create(IConfigurationAdapter configurationAdapter);
	}
}
