using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
	/// <summary>
	/// Represents a data source.
	/// </summary>
	[Serializable]
	public class DataSource
	{
		private DataAdapterCollection adaptersField;

		/// <summary>
		///  Gets the schema.
		/// </summary>
		/// <value>The data schema.</value>
		public DataSchema Schema { get; set; }

		/// <summary>
		/// Gets the list of adapters.
		/// </summary>
		/// <value>The list of adapters.</value>
		internal DataAdapterCollection AdaptersList
		{
			get
			{
				// Created on first access, so Adapters never yields null, even when the field was
				// never set.
				if (adaptersField == null)
				{
					adaptersField = new DataAdapterCollection();
				}

				return adaptersField;
			}
		}

		/// <summary>
		/// Gets the list of adapters.
		/// </summary>
		/// <value>The list of DataAdapter objects.</value>
		public IEnumerable<DataAdapter> Adapters
		{
			get
			{
				return AdaptersList.AsEnumerable();
			}
		}

		/// <summary>
		/// Gets the adapter.
		/// </summary>
		/// <param name="adapter">The adapter name.</param>
		/// <returns></returns>
		public DataAdapter GetAdapter(string adapter) {
			ValidationHelper.ValidateNotNullString(adapter, "adapter");

			// With exactly one adapter, the name "DefaultAdapter" selects it whatever its own name
			// is. With zero adapters the lookup falls through to the branch below.
			if ((AdaptersList.Count == 1) && (adapter == "DefaultAdapter")) {
				return AdaptersList[0];
			} else	{
				// The name must match exactly one adapter, ignoring case. Single throws
				// InvalidOperationException when nothing matches or two adapters share the name.
				return AdaptersList.Where(x => 0 == String.Compare(x.Name, adapter, StringComparison.InvariantCultureIgnoreCase)).Single();
			}
		}
	}
}
