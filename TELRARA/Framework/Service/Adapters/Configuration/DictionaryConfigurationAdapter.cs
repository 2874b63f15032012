using System.Collections.Generic;
using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.Framework.Service.Adapters.Configuration
{
	/// <summary>
	/// Provides a configuration adapter based on the idea of <see cref="Dictionary{TKey,TValue}"/>.
	/// </summary>
	public class DictionaryConfigurationAdapter : Dictionary<string, object>, IConfigurationAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryConfigurationAdapter"/> class.
		/// </summary>
		public DictionaryConfigurationAdapter()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryConfigurationAdapter"/> class.
		/// </summary>
		/// <param name="dictionary">The dictionary.</param>
		public DictionaryConfigurationAdapter(IDictionary<string, object> dictionary)
			: base(dictionary)
		{ }

		#region " IConfigurationAdapter Members "

		/// <summary>
		/// Retrieves a configuration value based on a key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>If a value is found, the associated value, otherwise null.</returns>
		public object GetConfiguration(string key)
		{
			object tmp;
			// A missing key yields null, but so does a key stored with a null value, so callers
			// cannot tell the two apart. A null key makes TryGetValue throw ArgumentNullException.
			return TryGetValue(key, out tmp) ? tmp : null;
		}
		#endregion
	}
}
