/*
 * Creates OracleDbAdapter instances for both the command adapter and the database adapter
 * interfaces. Each one reads DATA_CONNECTION_STRING from the given configuration and pairs it with
 * the context from GetContextOrDefault. The constructor keeps the persistence and tenant registry
 * providers that every adapter receives, and sets a default PL/SQL validation block.
 * GetDefaultContext places that block in the context whenever the base context has none.
 */
using TELRARA.Framework.Util;
using TELRARA.Framework.Service.Adapters.Data;

using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Adapters.Interfaces;

using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Messages;

using TELRARA.TenantRegistry.Common.Adapters.Interfaces;
using TELRARA.Persistence.Common.Services;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    public class OracleDbAdapterProvider : BaseDatabaseAdapterProvider, ICommandAdapterProvider, IDbAdapterProvider
    {
        internal IDirectPersistenceServiceProvider PersistenceServiceProvider { get; set; }
        internal ITenantRegistryConfigurationAdapterProvider TenantRegistryConfigurationAdapterProvider { get; set; }

        public string ValidateSqlStatement { get; set; }

        public OracleDbAdapterProvider(IDirectPersistenceServiceProvider persistenceServiceProvider, ITenantRegistryConfigurationAdapterProvider tenantRegistryConfigurationAdapterProvider)
            : base()
        {
            ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");
            ValidationHelper.ValidateNotNullObject(tenantRegistryConfigurationAdapterProvider, "tenantRegistryConfigurationAdapterProvider");

            this.PersistenceServiceProvider = persistenceServiceProvider;
            this.TenantRegistryConfigurationAdapterProvider = tenantRegistryConfigurationAdapterProvider;

            // Receives the statement in :v_sql and asks dbms_sql.parse to parse it without
            // fetching any rows. On success it closes the cursor and sets :v_Result to 1. If
            // parsing raises any error, it closes the cursor, copies SQLCODE and SQLERRM into the
            // error outputs and sets :v_Result to 0. The bind names match the output parameters
            // that OracleDbAdapter.ValidateInternal adds by name.
            this.ValidateSqlStatement = @"
DECLARE
  v_Cursor NUMBER;
BEGIN

  :v_ErrorCode := '';
  :v_ErrorMessage := '';
  :v_Result := 2;

  BEGIN
    v_Cursor := dbms_sql.open_cursor;
    dbms_sql.parse(v_Cursor, :v_sql, DBMS_SQL.NATIVE);
    dbms_sql.close_cursor(v_Cursor);
    
    :v_Result := 1; -- valid
  EXCEPTION
    WHEN OTHERS THEN
      dbms_sql.close_cursor(v_Cursor);
      :v_ErrorCode := SQLCODE;
      :v_ErrorMessage := SQLERRM;
      :v_Result := 0;
  END;
END;
";
        }

        #region ICommandAdapterProvider Members

        /// <summary>
        /// Same body as the IDbAdapterProvider version, and a new adapter is built on every call.
        /// The configuration value is cast directly, so a non-string connection setting throws
        /// InvalidCastException before the empty check.
        /// </summary>
        ICommandAdapter ICommandAdapterProvider.Create(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

            string connectionString = (string)configurationAdapter.GetConfiguration("DATA_CONNECTION_STRING");
            ValidationHelper.ValidateNotNullString(connectionString, "connectionString");

            DbAdapterConfiguration dbAdapterConfiguration = new DbAdapterConfiguration(connectionString);
            DbAdapterContext context = GetContextOrDefault();

            return new OracleDbAdapter(dbAdapterConfiguration, context, PersistenceServiceProvider, TenantRegistryConfigurationAdapterProvider);
        }

        #endregion

        #region IDbAdapterProvider Members

        /// <summary>
        /// Same body as the ICommandAdapterProvider version; both return the same adapter type
        /// built from the same configuration key.
        /// </summary>
        IDbAdapter IDbAdapterProvider.Create(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

            string connectionString = (string)configurationAdapter.GetConfiguration("DATA_CONNECTION_STRING");
            ValidationHelper.ValidateNotNullString(connectionString, "connectionString");

            DbAdapterConfiguration dbAdapterConfiguration = new DbAdapterConfiguration(connectionString);
            DbAdapterContext context = GetContextOrDefault();

            return new OracleDbAdapter(dbAdapterConfiguration, context, PersistenceServiceProvider, TenantRegistryConfigurationAdapterProvider);
        }

        #endregion

        protected override DbAdapterContext GetDefaultContext()
        {
            DbAdapterContext context = base.GetDefaultContext();
            // A null or empty statement from the base context is replaced by this provider's
            // block. Any non-empty statement already in the context is kept, so
            // ValidateSqlStatement only matters when no other statement is supplied.
            context.ValidateSqlStatement = (string.IsNullOrEmpty(context.ValidateSqlStatement) ? ValidateSqlStatement : context.ValidateSqlStatement);

            return context;
        }
    }
}
