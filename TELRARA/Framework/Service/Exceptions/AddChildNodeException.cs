namespace TELRARA.Framework.Service.Exceptions {
	using System;

	/// <summary>
	/// This exception is thrown when a child node is added to a tag that is not capable of holding child nodes.
	/// </summary>
	public class AddChildNodeException : Exception {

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
		/// Initializes a new instance of the <see cref="AddChildNodeException"/> class.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="url">The URL.</param>
		public AddChildNodeException(string domain, string url)
				:
						base(FormatMessage(domain, url)) {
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
			// Static because it runs inside the base constructor call, before the instance exists.
			// Url fills the first slot: domain "d", url "u" gives "Type of url 'u' in domain 'd'
			// does not allow adding new elements".
			return String.Format("Type of url '{0}' in domain '{1}' does not allow adding new elements", url, domain);
		}
	}
}
