namespace TELRARA.TenantRegistry.Adapters.Configuration
{
    using System.Data.Common;

    /// <summary>
    /// Abstraction for dealing with specific connection string format on a specific database engine.
    /// Implemented by different database engine providers.
    /// </summary>
    public interface IConnectionStringAdapter
    {
        /// <summary>
        /// Gets the connection string builder object using connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>connection string builder object</returns>
        DbConnectionStringBuilder GetConnectionStringBuilder(string connectionString);

        /// <summary>
        /// Gets the database user id.
        /// SOLID:
        /// 1) SOC -> Singlre connection string parsing.
        /// 2) OCP -> Open/Colse principle. Implemented by a collection of different database engine parser bundles.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>database user id.</returns>
        string GetUserId(string connectionString);
    }
}
