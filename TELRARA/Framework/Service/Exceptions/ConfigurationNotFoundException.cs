namespace TELRARA.Framework.Service.Exceptions {
	using Braverex.Localization.Common;

	using System;

	/// <summary>
	/// This exception is thrown when a configuration with a specific key is not found
	/// </summary>
	public class ConfigurationNotFoundException : Exception {

		/// <summary>
		/// Gets or sets the key.
		/// </summary>
		/// <value>The key.</value>
		internal String Key { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationNotFoundException"/> class.
		/// </summary>
		/// <param name="key">The key.</param>
		public ConfigurationNotFoundException(String key)
				: 
						base(FormatMessage(key)) {
			// Key is internal, so outside this assembly the key can only be read from the message.
			Key = key;
		}

		/// <summary>
		/// Formats the message.
		/// </summary>
		/// <param name="key">The configuration key.</param>
		/// <returns></returns>
		private static string FormatMessage(String key) {
			// A null key formats as an empty string between the quotes.
			return String.Format("Configuration '{0}' not found", key);
		}
	}
}
