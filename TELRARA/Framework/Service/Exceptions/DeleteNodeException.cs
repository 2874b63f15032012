namespace TELRARA.Framework.Service.Exceptions {
	using System;

	/// <summary>
	/// This exception is thrown whenever we are unable to delete a node.
	/// </summary>
	public class DeleteNodeException : Exception {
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
		/// Initializes a new instance of the <see cref="DeleteNodeException"/> class.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="url">The URL.</param>
		public DeleteNodeException(String domain,
																String url)
				:
						base(FormatMessage(domain, url)) {
			Domain = domain;
			Url = url;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteNodeException"/> class.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="url">The URL.</param>
		/// <param name="e">The exception.</param>
		public DeleteNodeException(String domain,
																String url,
																Exception e)
				:
						base(FormatMessage(domain, url),
								e) {
			// The message matches the two-argument constructor; the passed exception is kept only
			// as the inner exception.
			Domain = domain;
			Url = url;
		}

		/// <summary>
		/// Formats the message.
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="url">The URL.</param>
		/// <returns></returns>
		private static string FormatMessage(String domain,
																				String url) {
			// Url comes first although it is the second parameter: url "u", domain "d" gives
			// "Unable to delete node 'u', domain: 'd'". A null argument is formatted as an empty
			// string.
			return string.Format("Unable to delete node '{0}', domain: '{1}'", url, domain);
		}
	}
}
