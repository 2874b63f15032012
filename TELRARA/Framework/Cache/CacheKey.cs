using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TELRARA.Framework.Cache
{
    /// <summary>
    /// Key of a cached item: named values (e.g. domain, command code) that together identify it.
    /// </summary>
    public class CacheKey : Dictionary<string, object>
    {
        public CacheKey()
            : base(StringComparer.Ordinal)
        {
        }

        public CacheKey(IDictionary<string, object> values)
            : base(values, StringComparer.Ordinal)
        {
        }

        /// <summary>
        /// Tells whether every value of the given key is in this key with an equal value.
        /// </summary>
        public bool Matches(CacheKey key)
        {
            object value;
            // Values are compared with Object.Equals, so a boxed 5 (int) does not match 5L (long).
            // An empty key matches any key.
            return key.All(item => this.TryGetValue(item.Key, out value) && Object.Equals(value, item.Value));
        }

        /// <summary>
        /// The text form of the key, the same for equal keys whatever the order of their values.
        /// </summary>
        public override string ToString()
        {
            // Ordinal order makes the text independent of insertion order. Example: {Domain="D1",
            // Code=5} gives "Code=5|Domain=D1". A null value gives "Code=".
            return String.Join("|", this.OrderBy(item => item.Key, StringComparer.Ordinal)
                .Select(item => item.Key + "=" + Convert.ToString(item.Value, CultureInfo.InvariantCulture)));
        }
    }
}
