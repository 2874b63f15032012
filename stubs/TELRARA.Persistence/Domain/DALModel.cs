// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: the DAL model, read from the model file with
// XmlSerializer (see DirectPersistenceService for the file form).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TELRARA.Persistence.Common.Domain.Entity;
using TELRARA.Persistence.Common.Domain.Mapping;

namespace TELRARA.Persistence.Common.Domain
{
	/// <summary>
	/// Entities of a domain and their mapping to tables and columns.
	/// </summary>
	[Serializable]
	[XmlRoot("DALModel")]
	public class DALModel
	{
		private readonly List<EntityMeta> entities = new List<EntityMeta>();

		[XmlElement("Entity")]
		public List<EntityMeta> Entities
		{
			get { return entities; }
		}

		public EntityMeta GetEntity(string code)
		{
			EntityMeta entity = entities.FirstOrDefault(e => string.Equals(e.Code, code, StringComparison.OrdinalIgnoreCase));
			if (entity == null)
			{
				throw new KeyNotFoundException(string.Format("Entity '{0}' not found in the DAL model", code));
			}

			return entity;
		}

		public string GetDataObjectName(string entity)
		{
			return GetEntity(entity).DataObjectName;
		}

		public string GetDataColumnName(string entity, string attribute)
		{
			return GetEntity(entity).GetAttribute(attribute).DataColumnName;
		}

		/// <summary>
		/// Gets the column of the entity's table that holds the association; qualified by the table when deep.
		/// </summary>
		public string GetDataColumnNameByAssociation(string entity, string association, MappingMode? mode)
		{
			EntityMeta meta = GetEntity(entity);
			string column = meta.GetAssociation(association).DataColumnName;

			return mode == MappingMode.Deep ? meta.DataObjectName + "." + column : column;
		}

		/// <summary>
		/// Links the keys and associations of the entities once the model is read.
		/// </summary>
		internal void Resolve()
		{
			foreach (EntityMeta entity in entities)
			{
				entity.EntityKey = new EntityKey
				{
					Primary = string.IsNullOrEmpty(entity.KeyAttributeCode) ? null : entity.GetAttribute(entity.KeyAttributeCode)
				};

				foreach (EntityAssociation association in entity.Associations)
				{
					association.OwnerEntity = entity;
					association.TargetEntity = GetEntity(association.Target);
				}
			}
		}
	}
}
