using TELRARA.Framework;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.Oracle.Domain
{
	/// <summary>
	/// Provider for the Oracle implementation of the IDomainAdapter interface
	/// </summary>
	public class DomainAdapterProviderOracle
		: BaseDatabaseAdapterProvider, IDomainAdapterProvider
	{
        
		/// <summary>
		/// Initializes a new DomainAdapterProviderOracle class.
		/// </summary>
		public DomainAdapterProviderOracle()
		{
        }

		/// <summary>
		/// Creates a IDomainAdapter instance
		/// </summary>
		public IDomainAdapter CreateDomainAdapter(IConfigurationAdapter configurationAdapter)
		{
			// Checked first because the adapter is read from on the next line.
			ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

			// A missing setting casts to null and is rejected on the next line; a non-string value
			// throws InvalidCastException here.
			string connectionString = (string)configurationAdapter.GetConfiguration("DOMAIN_CONNECTION_STRING");
			ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

			// Each call builds a new adapter; nothing is cached.
			return new OracleDbAdapter(
				new TELRARA.Framework.Service.Adapters.Domain.DbAdapterConfiguration(connectionString)
                , GetContextOrDefault()
				);
        }
	}
}
