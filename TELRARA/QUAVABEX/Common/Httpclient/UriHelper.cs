using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace TELRARA.QUAVABEX.Common.Httpclient
{
	/// <summary>
	/// Helper for building the URIs of HTTP calls.
	/// </summary>
	public static class UriHelper
	{
		/// <summary>
		/// Sets the given query parameters on an URI: a parameter already in its query takes the new value,
		/// the others are appended. The fragment, if any, is kept at the end.
		/// </summary>
		/// <param name="uri">The URI.</param>
		/// <param name="query">The query parameters to set.</param>
		/// <returns>The rewritten URI.</returns>
		public static string RewriteUri(string uri, Dictionary<string, string> query)
		{
			if (uri == null) throw new ArgumentNullException("uri");
			if (query == null) throw new ArgumentNullException("query");

			string fragment = String.Empty;
			// The fragment is cut off first because a '?' after '#' belongs to it. For example,
			// "p#x?y" has no query.
			int hash = uri.IndexOf('#');
			if (hash >= 0)
			{
				fragment = uri.Substring(hash);
				uri = uri.Substring(0, hash);
			}

			string path = uri;
			string existing = String.Empty;
			int question = uri.IndexOf('?');
			if (question >= 0)
			{
				path = uri.Substring(0, question);
				existing = uri.Substring(question + 1);
			}

			var pending = new Dictionary<string, string>(query);
			var parts = new List<string>();
			foreach (string pair in existing.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equal = pair.IndexOf('=');
				// Names are decoded before matching, and matching is case-sensitive, so "a%20b"
				// matches the key "a b".
				string name = HttpUtility.UrlDecode(equal >= 0 ? pair.Substring(0, equal) : pair);
				string value;
				if (pending.TryGetValue(name, out value))
				{
					parts.Add(Encode(name, value));
					// Removed after the first match, so with "?a=1&a=2" and a=9 the result is
					// "?a=9&a=2".
					pending.Remove(name);
				}
				else
				{
					// Pairs not being set are kept verbatim, not re-encoded.
					parts.Add(pair);
				}
			}

			// Only keys absent from the old query are appended, in the caller's dictionary order.
			foreach (var item in query)
			{
				if (pending.ContainsKey(item.Key))
				{
					parts.Add(Encode(item.Key, item.Value));
				}
			}

			var result = new StringBuilder(path);
			if (parts.Count > 0)
			{
				result.Append('?').Append(String.Join("&", parts));
			}

			return result.Append(fragment).ToString();
		}

		private static string Encode(string name, string value)
		{
			return HttpUtility.UrlEncode(name) + "=" + HttpUtility.UrlEncode(value);
		}
	}
}
