/*
 * Builds the SQL Server session adapter. It rejects a null configuration adapter, reads the
 * SESSION_CONNECTION_STRING setting, rejects it when missing, and wraps it in a
 * DbAdapterConfiguration for a new SqlServerDbAdapter.
 */
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.SqlServer.Session
{
    public class SessionAdapterProviderSqlServer : ISessionAdapterProvider
    {
        #region Public methods - ISessionAdapterProvider.

        public ISessionAdapter CreateSessionAdapter(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");            
            // The cast requires the setting to be stored as a string; a value of another type
            // throws InvalidCastException here.
            string connectionString = (string)configurationAdapter.GetConfiguration("SESSION_CONNECTION_STRING");
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            return new SqlServerDbAdapter(new DbAdapterConfiguration(connectionString));
        }

        #endregion
    }
}
