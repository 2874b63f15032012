using System.Data.Common;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
namespace TELRARA.QUAVABEX.Adapters.Handler
{
	/// <summary>
	/// Proovedor de adaptadores de acceso a datos para Base de datos Relacionales.
	/// </summary>
	public class OracleFTSDbAdapterProvider : BaseDatabaseAdapterProvider, IFTSStoreAdapterProvider
	{
		/// <summary>
		/// Crea una instancia del adaptador FTS para Oracle.
		/// </summary>
		/// <param name="domain">Dominio.</param>
		/// <param name="configurationAdapter">Adaptador de configuración.</param>
		/// <returns>Adaptador FTS creado.</returns>
		public IFTSStoreAdapter CreateFTSAdapter(string domain, IConfigurationAdapter configurationAdapter) 
		{
			ValidationHelper.ValidateNotNullObject(domain,"domain");
			ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");
			
			// Read from the DATA_CONNECTION_STRING entry. A non-string value fails this cast, and
			// a missing or empty one fails the validation below.
			var connectionString = (string)configurationAdapter.GetConfiguration("DATA_CONNECTION_STRING");

			ValidationHelper.ValidateNotNullString(connectionString, "connectionString");
			
			// Each call builds a new adapter with the context from GetContextOrDefault.
			return new OracleFTSDbAdapter(new DbAdapterConfiguration(connectionString), this.GetContextOrDefault());
		}				
	}
}
