using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.QUAVABEX.Common.Exceptions;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Placeholders
{
	/// <summary>
	/// Represents a collection of placeholders.
	/// </summary>
	[Serializable]
	public class PlaceholderCollection : List<Placeholder>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PlaceholderCollection()
		{
		}

		/// <summary>
		/// Initializes a new PlaceholderCollection instance with a given list of <see cref="Placeholder"/> objects.
		/// </summary>
		/// <param name="list">The collection of <see cref="Placeholder"/> objects.</param>
		public PlaceholderCollection(IEnumerable<Placeholder> list)
			: base(list)
		{
		}

		/// <summary>
		/// Gets the specified placeholder.
		/// </summary>
		/// <param name="name">The placeholder name.</param>
		/// <returns>
		/// A <see cref="Placeholder"/> object.
		/// </returns>
		public Placeholder GetPlaceholderByName(string name)
		{
			ValidationHelper.ValidateNotNullString(name, "name");

			try
			{
				// Names match ignoring case. Single throws InvalidOperationException for both no
				// match and several matches, and both become PlaceholderNotFoundException.
				return this.Single(x => x.Name.ToLower() == name.ToLower());
			}
			catch (InvalidOperationException)
			{
				throw new PlaceholderNotFoundException(name);
			}
		}

        /// <summary>
        /// Try to gets the specified placeholder.
        /// </summary>
        /// <param name="name">The placeholder name.</param>
		/// <param name="placeholder">The receiver placeholder.</param>
        /// <returns>
        /// A flag indicating whether the placeholder were found.
        /// </returns>
        public bool TryGetPlaceholderByName(string name, out Placeholder placeholder)
        {
            ValidationHelper.ValidateNotNullString(name, "name");

            // Only the not-found case returns false. Two entries with the same name still make
            // SingleOrDefault throw InvalidOperationException.
            placeholder = this.SingleOrDefault(x => x.Name.ToLower() == name.ToLower());

            return placeholder != null;
        }

        /// <summary>
        /// Adds the placeholder.
        /// </summary>
        /// <param name="placeholder">A <see cref="Placeholder"/> object to add.</param>
		public void AddPlaceholder(Placeholder placeholder)
		{
			ValidationHelper.ValidateNotNullObject(placeholder, "placeholder");

			// Duplicates are rejected ignoring case, so "Id" and "ID" cannot coexist. That keeps
			// the Single lookups above to one match. Items added through the inherited List
			// methods skip this check.
			if (this.Count(x => x.Name.ToLower() == placeholder.Name.ToLower()) > 0)
			{
				throw new PlaceholderExistException(placeholder.Name);
			}

			Add(placeholder);
		}
	}
}
