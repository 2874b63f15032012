namespace TELRARA.Framework.Service.Adapters.Domain {
	using TELRARA.Framework.Util;

	/// <summary>
	/// IOAdapter configuration 
	/// </summary>
	public class IOAdapterConfiguration {

		private string pathField;

		/// <summary>
		/// The path of the service file
		/// </summary>
		public string Path { 
			get {
				// The getter checks too, so reading before a path is set runs the check against
				// the still-null field.
				ValidationHelper.ValidateNotNullString(pathField, "path");
				return pathField;
			} 
			set {
				ValidationHelper.ValidateNotNullString(value, "path");
				pathField = value;
			} 
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IOAdapterConfiguration"/> class.
		/// </summary>
		public IOAdapterConfiguration() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IOAdapterConfiguration"/> class.
		/// </summary>
		/// <param name="path">The path.</param>
		public IOAdapterConfiguration(string path) {
			// The Path setter below runs this same check again.
			ValidationHelper.ValidateNotNullString(path, "path");
			Path = path;
		}
	}
}
