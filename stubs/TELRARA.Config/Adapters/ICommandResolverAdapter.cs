// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain: the command resolver adapter interfaces it calls this program through.
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Domain;

namespace TELRARA.Config.Common.Adapters.Interfaces
{
	/// <summary>
	/// Resolves the commands of a schema update into their final text.
	/// </summary>
	public interface ICommandResolverAdapter
	{
		void Resolve(SecurityToken token, string domain, string versionCode, SchemaUpdateResponse response);
	}

	/// <summary>
	/// Creates command resolver adapters.
	/// </summary>
	public interface ICommandResolverAdapterProvider
	{
		ICommandResolverAdapter Create(IConfigurationAdapter configuration);
	}
}
