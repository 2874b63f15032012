/*
 * Creates command resolver adapters that pair a caller-supplied configuration with the data
 * service provider held by this factory.
 */
using TELRARA.QUAVABEX.Common.Services;
using TELRARA.Config.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;


namespace TELRARA.QUAVABEX.Adapters.CommandResolver
{
	public class CommandResolverAdapterProvider : ICommandResolverAdapterProvider
	{
		/// <summary>
		/// The public setter can swap the provider, and adapters created after that use the new
		/// one.
		/// </summary>
		public IDataServiceProvider DataServiceProvider { get; set; }

		public ICommandResolverAdapter Create(IConfigurationAdapter configuration)
		{
			return new CommandResolverAdapter(configuration, DataServiceProvider);
		}

		public CommandResolverAdapterProvider(IDataServiceProvider dataServiceProvider)
		{
			ValidationHelper.ValidateNotNullObject(dataServiceProvider, "dataServiceProvider");
			DataServiceProvider = dataServiceProvider;
		}
	}
}
