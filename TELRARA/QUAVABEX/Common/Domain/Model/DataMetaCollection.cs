using System;
using System.Collections.Generic;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
	/// <summary>
	/// Represents a data meta
	/// </summary>
	[Serializable]
	public class DataMetaCollection : List<DataMeta>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public DataMetaCollection()
		{
		}

		/// <summary>
		/// Initializes a new DataMetaCollection instance with a given list of <see cref="DataMeta"/> objects.
		/// </summary>
		/// <param name="list">The collection of <see cref="DataMeta"/> objects.</param>
		public DataMetaCollection(IEnumerable<DataMeta> list)
			: base(list)
		{
		}
	}
}
