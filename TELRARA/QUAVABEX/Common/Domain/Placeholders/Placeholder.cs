using System;
using System.Collections.Specialized;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Placeholders
{
	/// <summary>
	/// Represents a placeholder.
	/// </summary>
	[Serializable]
	public class Placeholder
	{
		private NameValueCollection expectedValuesField;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets the alias for this placeholder.
		/// </summary>
		/// <value>The alias.</value>
		public string Alias { get; set; }

		/// <summary>
		/// Gets the expected values.
		/// </summary>
		/// <value>A collection of expected values.</value>
		public NameValueCollection ExpectedValues
		{
			get
			{
				// Created on first access and has no setter, so ExpectedValues is never null and
				// callers add to it directly.
				if (expectedValuesField == null)
				{
					expectedValuesField = new NameValueCollection();
				}

				return expectedValuesField;
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Placeholder()
		{
		}

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="name">The placeholder name.</param>
        public Placeholder(string name)
        {
			// Name is required because PlaceholderCollection finds and deduplicates entries by
			// calling ToLower on Name. A placeholder built with the default constructor needs a
			// Name before it is added there.
			ValidationHelper.ValidateNotNullString(name, "name");

            Name = name;
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="name">The placeholder name.</param>
        /// <param name="value">The placeholder value.</param>
        public Placeholder(string name, string value)
        {
			// Only the name is checked; Value may be null.
			ValidationHelper.ValidateNotNullString(name, "name");

            Name = name;
            Value = value;
        }
	}
}
