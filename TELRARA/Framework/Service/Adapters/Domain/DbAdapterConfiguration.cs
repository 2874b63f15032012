namespace TELRARA.Framework.Service.Adapters.Domain {
	using TELRARA.Framework.Util;

	/// <summary>
	/// Adapter configuration
	/// </summary>
	public class DbAdapterConfiguration {

		private string connectionStringField;

		/// <summary>
		/// Connection string
		/// </summary>
		public string ConnectionString { 
			get {
				// The getter checks too, so reading before any value is set runs the check against
				// the still-null field.
				ValidationHelper.ValidateNotNullString(connectionStringField, "connectionString");
				return connectionStringField;
			} 
			set {
				ValidationHelper.ValidateNotNullString(value, "connectionString");
				connectionStringField = value;
			} 
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbAdapterConfiguration"/> class.
		/// </summary>
		public DbAdapterConfiguration() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbAdapterConfiguration"/> class.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		public DbAdapterConfiguration(string connectionString) {
			// Assigns through the property so the constructor gets the same check as later
			// assignments.
			ConnectionString = connectionString;
		}
	}
}
