using System;
using System.Collections.Generic;
using System.Linq;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
	/// <summary>
	/// Represents a schema
	/// </summary>
	[Serializable]
	public class DataSchema
	{
		private DataMetaCollection dataMetasField;

		/// <summary>
		/// Gets the list of data meta objects.
		/// </summary>
		/// <value>The list of DataMeta objects.</value>
		internal DataMetaCollection DataMetasList
		{
			get
			{
				// Created on first access and never replaced, so DataMetas always returns the same
				// non-null collection.
				if (dataMetasField == null)
				{
					dataMetasField = new DataMetaCollection();
				}

				return dataMetasField;
			}
		}

		/// <summary>
		/// Gets the list of data meta objects.
		/// </summary>
		/// <value>The list of DataMeta objects.</value>
		public IEnumerable<DataMeta> DataMetas
		{
			get
			{
				return DataMetasList.AsEnumerable();
			}
		}
	}
}
