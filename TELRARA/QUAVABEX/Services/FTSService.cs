using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Services;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.Framework;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Util;
using Braverex.Localization.Common;
using System;

namespace TELRARA.QUAVABEX.Services
{
    /// <summary>
    /// Provide the implementation for the service contracts.
    /// </summary>
    public class FTSService : BaseService, IFTSService
    {
        /// <summary>
        /// Gets/Sets the FTS adapter provider.
        /// </summary>
        /// <value>The FTS adapter provider.</value>
        internal IFTSAdapterProvider FTSAdapterProvider { get; set; }

        /// <summary>
        /// Constructor with configuration adapter and FTS adapter provider.
        /// </summary>
        /// <param name="configurationAdapter">The configuration adapter.</param>
        /// <param name="ftsAdapterProvider">The FTS adapter provider.</param>
        public FTSService(IConfigurationAdapter configurationAdapter, IFTSAdapterProvider ftsAdapterProvider)
            : base(configurationAdapter)
        {
            // Rejecting a null provider at construction means every Search can create adapters
            // without a null check.
            ValidationHelper.ValidateNotNullObject(ftsAdapterProvider, "ftsAdapterProvider");
            FTSAdapterProvider = ftsAdapterProvider;
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="token">The security token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="query">The query.</param>
        /// <param name="sid">The search identifier.</param>
        /// <returns>
        /// Returns true if the search was succesful; otherwise, false.
        /// </returns>
        public bool Search(SecurityToken token, string domain, string query, out string sid)
        {
            // Validate input
            ValidateToken(token);            
            
            // Info and debug checkpoints
            DateTime startTime = GetStartMark("Search");

            // Get FTS adapter
            var ftsAdapter = GetFTSAdapter(domain);

            // Token validation and GetFTSAdapter run before this try. Their failures are not
            // wrapped by HandleException, and no elapsed time is logged for them.
            try
            {
                // Call the appropriate FTS adapter
                return ftsAdapter.Search(query, out sid);
            }
            catch (Exception exception)
            {
                // Handle every and any uncaught exception.
                HandleException(exception);
                // The override below always throws, so this line runs only if a subclass overrides
                // HandleException without throwing. The original exception is then rethrown.
                throw;
            }
            finally
            {
                // This runs on success and on failure alike, once an adapter has been obtained.
                LogElapsedTime(LocManager.LogsDebug.D1900010, startTime);
            }
        }
    
        /// <summary>
        /// Gets the FTS adapter.
        /// </summary>
        /// <param name="domain">The domain.</param>
        protected virtual IFTSAdapter GetFTSAdapter(string domain)
        {
            // A new adapter is created on every call, and nothing is cached per domain.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return FTSAdapterProvider.CreateFTSAdapter(domain, GetConfigurationAdapter());
        }

        /// <summary>
        /// Validates the data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        protected virtual void ValidateDataSource(string dataSource)
        {
            ValidationHelper.ValidateNotNullString(dataSource, "dataSource");
        }

        /// <summary>
        /// Validates the data adapter.
        /// </summary>
        /// <param name="dataAdapter">The data adapter.</param>
        protected virtual void ValidateDataAdapter(string dataAdapter)
        {
            ValidationHelper.ValidateNotNullString(dataAdapter, "dataAdapter");
        }

        /// <summary>
        /// Validates the data command.
        /// </summary>
        /// <param name="dataCommand">The data command.</param>
        protected virtual void ValidateDataCommand(string dataCommand)
        {
            ValidationHelper.ValidateNotNullString(dataCommand, "dataCommand");
        }

        /// <summary>
        /// Validates the parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected virtual void ValidateParameters(ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");
        }

        /// <summary>
        /// Handles the specified uncaught exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <exception cref="DataServiceException">Thrown always as a wrapper exception around the specified exception.</exception>
        protected override void HandleException(Exception exception)
        {
            // This always throws and keeps the original as the inner exception. Callers of Search
            // therefore see a DataServiceException for failures inside the adapter call.
            throw new DataServiceException("Unhandled full text search service exception.", exception);
        }
    }
}
