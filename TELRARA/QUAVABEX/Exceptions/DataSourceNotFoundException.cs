using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in finding data sources.
    /// </summary>
    public class DataSourceNotFoundException : Exception
    {
        /// <summary>
        /// Gets/Sets the domain.
        /// </summary>
        /// <value>Returns the domain.</value>
        internal string Domain { get; set;}

        /// <summary>
        /// Gets/Sets the data source.
        /// </summary>
        /// <value>Returns the data source.</value>
        internal string DataSource { get; set;}

        /// <summary>
        /// Constructor for the context.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="dataSource">The data source.</param>
        public DataSourceNotFoundException(string domain, string dataSource)
            : base(FormatMessage(domain, dataSource))
        {
            // Both values are kept as given, nulls included, alongside the formatted message.
            Domain = domain;
            DataSource = dataSource;
        }

        /// <summary>
        /// Formats the message.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="dataSource">The data source.</param>
        /// <returns>
        /// Returns a formated message with the specified domain and data source.
        /// </returns>
        private static string FormatMessage(string domain, string dataSource)
        {
            // The data source is placed first. For example, domain "Sales" and data source "Main"
            // give "DataSource 'Main' was not found in domain 'Sales'".
            return string.Format("DataSource '{0}' was not found in domain '{1}'", dataSource, domain);
        }
    }
}
