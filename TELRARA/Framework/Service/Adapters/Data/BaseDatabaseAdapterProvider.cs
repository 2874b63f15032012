using System.Data.Common;
using TELRARA.Framework.Service.Adapters.Domain;

namespace TELRARA.Framework.Service.Adapters.Data
{
    /// <summary>
    /// Provides capability of creation of the <see cref="IDatabaseAdapter"/>.
    /// Must be used to configure the db adapter with specific options.
    /// </summary>
    public class BaseDatabaseAdapterProvider
    {
		/// <summary>
		/// Database context.
		/// </summary>
        public DbAdapterContext Context { get; set; }
        
        /// <summary>
        /// Returns <see cref="Context"/> property if it is not null or <see cref="GetDefaultContext"/> method result.
        /// </summary>
        /// <returns>Returns <see cref="Context"/> property if it is not null or <see cref="GetDefaultContext"/> method result.</returns>
        protected virtual DbAdapterContext GetContextOrDefault()
        {
        	// An assigned Context always wins. Otherwise a new default instance is built on every
        	// call, so changes made to a returned default do not carry over to the next call.
        	return Context ?? GetDefaultContext();
        }

        /// <summary>
        /// Returns instance of <see cref="DbAdapterContext"/>.
        /// </summary>
        /// <returns>Instance of <see cref="DbAdapterContext"/>.</returns>
        protected virtual DbAdapterContext GetDefaultContext()
        {
            // Oracle session settings as two ALTER SESSION statements joined by ';'. BINARY sort
            // with ANSI comparison gives case-sensitive matching; BINARY_CI with LINGUISTIC
            // comparison gives case-insensitive matching. All other settings keep the constructor
            // defaults.
            return new DbAdapterContext()
            {
                CaseSensitiveStatements = "ALTER SESSION SET NLS_SORT=BINARY;ALTER SESSION SET NLS_COMP=ANSI",
                CaseInSensitiveStatements = "ALTER SESSION SET NLS_SORT=BINARY_CI;ALTER SESSION SET NLS_COMP=LINGUISTIC"
            };
        }
    }
}
