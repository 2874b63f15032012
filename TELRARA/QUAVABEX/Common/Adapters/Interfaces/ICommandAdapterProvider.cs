using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces
{
	/// <summary>
	/// Interface for command adapter providers.
	/// </summary>
	public interface ICommandAdapterProvider
	{
		/// <summary>
		/// Creates an instance of ICommandAdapter type.
		/// </summary>
		/// <param name="config">The config.</param>
		/// <returns>An <see cref="ICommandAdapter"/> object.</returns>
		ICommandAdapter Create(IConfigurationAdapter config);
	}
}
