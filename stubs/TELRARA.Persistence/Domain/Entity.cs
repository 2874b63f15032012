// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: the entities of the DAL model, read from the
// model file with XmlSerializer (see DirectPersistenceService).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.Persistence.Common.Domain.Entity
{
	/// <summary>
	/// An entity: a table of the data model.
	/// </summary>
	[Serializable]
	public class EntityMeta
	{
		private readonly List<EntityScalarAttribute> attributes = new List<EntityScalarAttribute>();
		private readonly List<EntityAssociation> associations = new List<EntityAssociation>();

		[XmlAttribute]
		public string Code { get; set; }

		/// <summary>
		/// Table name.
		/// </summary>
		[XmlAttribute]
		public string DataObjectName { get; set; }

		/// <summary>
		/// Code of the primary key attribute.
		/// </summary>
		[XmlAttribute("Key")]
		public string KeyAttributeCode { get; set; }

		[XmlElement("Attribute")]
		public List<EntityScalarAttribute> Attributes
		{
			get { return attributes; }
		}

		/// <summary>
		/// References of this entity to other entities (foreign key columns of its table).
		/// </summary>
		[XmlElement("Association")]
		public List<EntityAssociation> Associations
		{
			get { return associations; }
		}

		[XmlIgnore]
		public EntityKey EntityKey { get; set; }

		public EntityScalarAttribute GetAttribute(string code)
		{
			EntityScalarAttribute attribute = attributes.FirstOrDefault(a => string.Equals(a.Code, code, StringComparison.OrdinalIgnoreCase));
			if (attribute == null)
			{
				throw new KeyNotFoundException(string.Format("Attribute '{0}' of entity '{1}' not found", code, Code));
			}

			return attribute;
		}

		public EntityAssociation GetAssociation(string code)
		{
			EntityAssociation association = associations.FirstOrDefault(a => string.Equals(a.Code, code, StringComparison.OrdinalIgnoreCase));
			if (association == null)
			{
				throw new KeyNotFoundException(string.Format("Association '{0}' of entity '{1}' not found", code, Code));
			}

			return association;
		}
	}

	/// <summary>
	/// The key of an entity.
	/// </summary>
	[Serializable]
	public class EntityKey
	{
		public EntityScalarAttribute Primary { get; set; }
	}

	/// <summary>
	/// An attribute of an entity: a column of its table.
	/// </summary>
	[Serializable]
	public class EntityScalarAttribute
	{
		[XmlAttribute]
		public string Code { get; set; }

		/// <summary>
		/// Column name.
		/// </summary>
		[XmlAttribute]
		public string DataColumnName { get; set; }

		[XmlAttribute("Type")]
		public SystemType SystemType { get; set; }

		[XmlIgnore]
		public ParameterType Type
		{
			get { return new ParameterType(SystemType); }
		}
	}

	/// <summary>
	/// A reference of an entity (the owner, whose table holds the column) to another entity (the target).
	/// </summary>
	[Serializable]
	public class EntityAssociation
	{
		[XmlAttribute]
		public string Code { get; set; }

		/// <summary>
		/// Code of the target entity.
		/// </summary>
		[XmlAttribute]
		public string Target { get; set; }

		/// <summary>
		/// Column of the owner's table holding the key of the target.
		/// </summary>
		[XmlAttribute]
		public string DataColumnName { get; set; }

		[XmlIgnore]
		public EntityMeta OwnerEntity { get; set; }

		[XmlIgnore]
		public EntityMeta TargetEntity { get; set; }

		/// <summary>
		/// Gets the entity at the other end of the association.
		/// </summary>
		public EntityMeta GetOppositeEnd(EntityMeta meta)
		{
			return meta == TargetEntity ? OwnerEntity : TargetEntity;
		}
	}
}

namespace TELRARA.Persistence.Common.Domain.Mapping
{
	/// <summary>
	/// How a mapped column name is written: alone, or qualified by its table.
	/// </summary>
	public enum MappingMode
	{
		Shallow = 0,
		Deep = 1
	}
}
