// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: objects, instances of the DAL model's entities.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TELRARA.Persistence.Common.Domain.Entity;

namespace TELRARA.Persistence.Common.Domain.Instance
{
	/// <summary>
	/// An object: a row of an entity's table.
	/// </summary>
	public class Object
	{
		public Object(EntityMeta meta)
		{
			Meta = meta;
			Attributes = new ObjectAttributeCollection();
		}

		public EntityMeta Meta { get; private set; }

		/// <summary>
		/// Value of the primary key.
		/// </summary>
		public object Key { get; set; }

		/// <summary>
		/// The attributes that have a value in this object.
		/// </summary>
		public ObjectAttributeCollection Attributes { get; private set; }

		public ObjectAttribute this[EntityScalarAttribute attribute]
		{
			get
			{
				ObjectAttribute result = Attributes.FirstOrDefault(a => a.Attribute == attribute);
				if (result == null)
				{
					throw new KeyNotFoundException(string.Format("Attribute '{0}' has no value in object of entity '{1}'", attribute.Code, Meta.Code));
				}

				return result;
			}
		}
	}

	/// <summary>
	/// The value of an attribute in an object.
	/// </summary>
	public class ObjectAttribute
	{
		public EntityScalarAttribute Attribute { get; set; }

		public object Value { get; set; }
	}

	/// <summary>
	/// The attribute values of an object.
	/// </summary>
	public class ObjectAttributeCollection : List<ObjectAttribute>
	{
		public IEnumerable<EntityScalarAttribute> GetEntityScalarAttributes()
		{
			return this.Select(a => a.Attribute).ToList();
		}

		/// <summary>
		/// Sets the value of an attribute, adding it when absent.
		/// </summary>
		public void SetValue(EntityScalarAttribute attribute, object value)
		{
			ObjectAttribute item = this.FirstOrDefault(a => a.Attribute == attribute);
			if (item == null)
			{
				Add(new ObjectAttribute { Attribute = attribute, Value = value });
			}
			else
			{
				item.Value = value;
			}
		}
	}

	/// <summary>
	/// Objects of one entity.
	/// </summary>
	public class ObjectCollection : List<Object>
	{
		public ObjectCollection(EntityMeta meta)
		{
			Meta = meta;
		}

		public EntityMeta Meta { get; private set; }

		/// <summary>
		/// Adds an object per row; columns are matched to attributes by column name.
		/// </summary>
		public void Load(DataTable table)
		{
			if (table == null)
			{
				return;
			}

			foreach (DataRow row in table.Rows)
			{
				Object item = new Object(Meta);
				foreach (EntityScalarAttribute attribute in Meta.Attributes)
				{
					if (!table.Columns.Contains(attribute.DataColumnName))
					{
						continue;
					}

					object value = row[attribute.DataColumnName];
					item.Attributes.SetValue(attribute, value);
					if (Meta.EntityKey != null && Meta.EntityKey.Primary == attribute)
					{
						item.Key = value;
					}
				}

				Add(item);
			}
		}
	}
}
