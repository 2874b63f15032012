namespace TELRARA.Framework.Service.Exceptions {
	using Braverex.Localization.Common;

	using System;

	/// <summary>
	/// This exception is thrown when more then one node are identified by the specified domain and URL
	/// </summary>
	public class AmbiguousNodesFoundException : Exception {

		/// <summary>
		/// Gets or sets the domain.
		/// </summary>
		/// <value>The domain.</value>
		public string Domain { get; set; }

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		public string Url { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmbiguousNodesFoundException"/> class.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="url">The URL.</param>
		public AmbiguousNodesFoundException(string domain, string url)
				:
						base(FormatMessage(domain, url)) {
			// The message is built in the base call before these properties are set, so it comes
			// from the arguments alone.
			this.Domain = domain;
			Url = url;
		}

		/// <summary>
		/// Formats the message.
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="url">The URL.</param>
		/// <returns></returns>
		private static string FormatMessage(string domain, string url) {
			// The URL fills placeholder 0 and the domain fills 1, which is the reverse of the
			// argument order.
			return String.Format("Ambiguous nodes '{0}' were found in domain '{1}'", url, domain);
		}
	}
}
