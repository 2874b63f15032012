using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces
{
	/// <summary>
	/// Represents a DB adapter provider.
	/// </summary>
	public interface IDbAdapterProvider
	{
		/// <summary>
		/// Creates the specified config.
		/// </summary>
		/// <param name="config">The config.</param>
		/// <returns></returns>
		IDbAdapter Create(IConfigurationAdapter config);
	}
}
