using System;

namespace TELRARA.QUAVABEX.Common.Exceptions
{
	/// <summary>
	/// Represents an error wich indicates that a placeholder was not found.
	/// </summary>
	public class PlaceholderNotFoundException : Exception
	{
		/// <summary>
		/// Gets or sets the parameter.
		/// </summary>
		/// <value>The parameter.</value>
		public string Parameter { get; private set; }

		/// <summary>
		/// Initializes a new PlaceholderNotFoundException instance with a given parameter name.
		/// </summary>
		/// <param name="parameter">The parameter name.</param>
		public PlaceholderNotFoundException(string parameter)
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
			// The name appears as the caller spelled it; the lookup that failed ignored case.
			return String.Format("Placeholder '{0}' was not found.", parameter);
		}
	}
}
