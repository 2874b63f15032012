using System;

namespace TELRARA.QUAVABEX.Common.Exceptions
{
	/// <summary>
	/// Represents an error wich indicates that a placeholder already exist.
	/// </summary>
	public class PlaceholderExistException : Exception
	{
		/// <summary>
		/// Gets or sets the parameter.
		/// </summary>
		/// <value>The parameter.</value>
		public string Parameter { get; private set; }

		/// <summary>
		/// Initializes a new PlaceholderExistException instance with a given parameter.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public PlaceholderExistException(string parameter)
			: base(FormatMessage(parameter))
		{
			// Keeps the name as passed, so handlers need not parse it out of the message.
			Parameter = parameter;
		}

		/// <summary>
		/// Formats the message.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns></returns>
		private static string FormatMessage(string parameter)
		{
			// The name appears as the caller spelled it, which may differ in case from the entry
			// already stored.
			return String.Format("Placeholder '{0}' already exist.", parameter);
		}
	}
}
