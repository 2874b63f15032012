using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in finding data adapters.
    /// </summary>
    public class DataAdapterNotFoundException : Exception
    {
        /// <summary>
        /// Gets/Sets the data adapter.
        /// </summary>
        /// <value>The data adapter.</value>
        internal string DataAdapter { get; set; }

        /// <summary>
        /// Constructor for the context.
        /// </summary>
        /// <param name="dataAdapter">The data adapter.</param>
        public DataAdapterNotFoundException(string dataAdapter)
            : base(FormatMessage(dataAdapter))
        {
            // The name is kept separately from the formatted message, so code in this assembly can
            // read it without parsing text.
            DataAdapter = dataAdapter;
        }

        /// <summary>
        /// Formats the message.
        /// </summary>
        /// <param name="dataAdapter">The data adapter.</param>
        /// <returns>
        /// Returns a formated message with the specified data adapter.
        /// </returns>
        private static string FormatMessage(string dataAdapter)
        {
            // For example, "Sql" gives "DataAdapter 'Sql' was not found". A null name formats as
            // empty quotes.
            return string.Format("DataAdapter '{0}' was not found", dataAdapter);
        }
    }
}
