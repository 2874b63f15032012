// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain.
//
// The DAL model of a domain is read from one file: the provider's constructor argument or, without it,
// DALModel.xml in the domain's TENANT_CONFIGURATION_DIR setting. A version's model (design time) is
// <model directory>/<version code>/<model file name> when present, the runtime model otherwise. A relative
// path is taken from the application base directory.
// The file is a DALModel serialized with XmlSerializer, for example:
//   <DALModel>
//     <Entity Code="Customer" DataObjectName="CUSTOMERS" Key="Id">
//       <Attribute Code="Id" DataColumnName="ID" Type="btype_integer" />
//       <Attribute Code="Name" DataColumnName="NAME" Type="btype_text" />
//     </Entity>
//     <Entity Code="Order" DataObjectName="ORDERS" Key="Id">
//       <Attribute Code="Id" DataColumnName="ID" Type="btype_integer" />
//       <Attribute Code="CustomerId" DataColumnName="CUSTOMER_ID" Type="btype_integer" />
//       <Association Code="Customer" Target="Customer" DataColumnName="CUSTOMER_ID" />
//     </Entity>
//   </DALModel>
// Type is a SystemType name (btype_text, btype_integer, btype_number, btype_date, ...). An association is
// declared on the entity whose table holds the column referencing the key of the target entity.
// The SQL generated is plain SELECT/INSERT/UPDATE/DELETE with :name parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Configuration;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Common.Domain;
using TELRARA.Persistence.Common.Domain.Entity;
using TELRARA.Persistence.Common.Domain.Query;
using TELRARA.Persistence.Query.Common;
using TELRARA.Persistence.Query.ObjectQuery;

namespace TELRARA.Persistence.Common.Services
{
	/// <summary>
	/// Reads the DAL model from its file and generates the SQL of object queries and object changes.
	/// </summary>
	public class DirectPersistenceService : IDirectPersistenceService
	{
		private const string PrimaryId = "primaryId";
		private const string ForeignId = "foreignId";

		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(DALModel));
		private static readonly Dictionary<string, DALModel> models = new Dictionary<string, DALModel>();

		protected string ModelFile { get; private set; }

		public DirectPersistenceService(string modelFile)
		{
			ValidationHelper.ValidateNotNullString(modelFile, "modelFile");

			ModelFile = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, modelFile));
		}

		#region Model

		public DALModel GetRuntimeDALModel(SecurityToken token, string domain)
		{
			return GetModel(ModelFile);
		}

		public DALModel GetDesigntimeDALModel(SecurityToken token, string versionCode)
		{
			if (!string.IsNullOrEmpty(versionCode))
			{
				string path = Path.Combine(Path.Combine(Path.GetDirectoryName(ModelFile), versionCode), Path.GetFileName(ModelFile));
				if (File.Exists(path))
				{
					return GetModel(path);
				}
			}

			return GetModel(ModelFile);
		}

		public void PurgeDomainCache(SecurityToken token, string domain)
		{
			string directory = Path.GetDirectoryName(ModelFile);
			lock (models)
			{
				foreach (string path in models.Keys.Where(k => k.StartsWith(directory, StringComparison.Ordinal)).ToList())
				{
					models.Remove(path);
				}
			}
		}

		private static DALModel GetModel(string path)
		{
			lock (models)
			{
				DALModel model;
				if (!models.TryGetValue(path, out model))
				{
					using (FileStream stream = File.OpenRead(path))
					{
						model = (DALModel)serializer.Deserialize(stream);
					}

					model.Resolve();
					models[path] = model;
				}

				return model;
			}
		}

		#endregion Model

		#region Object changes

		public bool GenerateSqlForGetCountOfDependentObjects(SecurityToken token, string domain, EntityMeta meta, IEnumerable<EntityAssociation> associations, out string sql, out ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(meta, "meta");
			ValidationHelper.ValidateNotNullObject(associations, "associations");

			parameters = new ParameterCollection();
			parameters.AddParameter(new Parameter(PrimaryId, GetKey(meta).Type, ParameterDirection.Input));

			List<string> selects = new List<string>();
			foreach (EntityAssociation association in associations)
			{
				EntityMeta owner = association.OwnerEntity;
				if (meta == association.TargetEntity)
				{
					selects.Add(string.Format("SELECT 1 FROM {0} WHERE {1} = :{2}", owner.DataObjectName, association.DataColumnName, PrimaryId));
				}
				else
				{
					selects.Add(string.Format("SELECT 1 FROM {0} WHERE {1} = :{2} AND {3} IS NOT NULL", owner.DataObjectName, GetKey(owner).DataColumnName, PrimaryId, association.DataColumnName));
				}
			}

			if (selects.Count == 0)
			{
				sql = null;
				return false;
			}

			sql = string.Format("SELECT COUNT(*) FROM ({0}) d", string.Join(" UNION ALL ", selects));
			return true;
		}

		public string GenerateSqlForLoadOfDependentObjects(SecurityToken token, string domain, EntityMeta meta, EntityAssociation association, out ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(meta, "meta");
			ValidationHelper.ValidateNotNullObject(association, "association");

			parameters = new ParameterCollection();
			parameters.AddParameter(new Parameter(PrimaryId, GetKey(meta).Type, ParameterDirection.Input));

			EntityMeta owner = association.OwnerEntity;
			EntityMeta target = association.GetOppositeEnd(meta);
			string columns = string.Join(", ", target.Attributes.Select(a => a.DataColumnName));

			if (meta == association.TargetEntity)
			{
				return string.Format("SELECT {0} FROM {1} WHERE {2} = :{3}", columns, owner.DataObjectName, association.DataColumnName, PrimaryId);
			}

			return string.Format("SELECT {0} FROM {1} WHERE {2} IN (SELECT {3} FROM {4} WHERE {5} = :{6})",
				columns, target.DataObjectName, GetKey(target).DataColumnName,
				association.DataColumnName, owner.DataObjectName, GetKey(owner).DataColumnName, PrimaryId);
		}

		public string GenerateSqlForUnlinkObjects(SecurityToken token, string domain, EntityMeta meta, EntityAssociation association, out ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(meta, "meta");
			ValidationHelper.ValidateNotNullObject(association, "association");

			EntityMeta owner = association.OwnerEntity;
			EntityMeta other = association.GetOppositeEnd(meta);

			parameters = new ParameterCollection();
			parameters.AddParameter(new Parameter(PrimaryId, GetKey(meta).Type, ParameterDirection.Input));
			parameters.AddParameter(new Parameter(ForeignId, GetKey(other).Type, ParameterDirection.Input));

			if (meta == association.TargetEntity)
			{
				return string.Format("UPDATE {0} SET {1} = NULL WHERE {1} = :{2} AND {3} = :{4}",
					owner.DataObjectName, association.DataColumnName, PrimaryId, GetKey(owner).DataColumnName, ForeignId);
			}

			return string.Format("UPDATE {0} SET {1} = NULL WHERE {2} = :{3} AND {1} = :{4}",
				owner.DataObjectName, association.DataColumnName, GetKey(owner).DataColumnName, PrimaryId, ForeignId);
		}

		public string GenerateSqlForObjectDelete(SecurityToken token, string domain, EntityMeta meta, out ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(meta, "meta");

			EntityScalarAttribute key = GetKey(meta);
			parameters = new ParameterCollection();
			parameters.AddParameter(new Parameter(PrimaryId, key.Type, ParameterDirection.Input));

			return string.Format("DELETE FROM {0} WHERE {1} = :{2}", meta.DataObjectName, key.DataColumnName, PrimaryId);
		}

		public string GenerateSqlForObjectCreate(SecurityToken token, string domain, EntityMeta meta, IEnumerable<EntityScalarAttribute> attributes, out EntityAttributeParameterDictionary parameters)
		{
			ValidationHelper.ValidateNotNullObject(meta, "meta");
			ValidationHelper.ValidateNotNullObject(attributes, "attributes");

			parameters = CreateParameters(attributes);

			return string.Format("INSERT INTO {0} ({1}) VALUES ({2})",
				meta.DataObjectName,
				string.Join(", ", parameters.Keys.Select(a => a.DataColumnName)),
				string.Join(", ", parameters.Values.Select(p => ":" + p.Name)));
		}

		public string GenerateSqlForObjectUpdate(SecurityToken token, string domain, EntityMeta meta, IEnumerable<EntityScalarAttribute> attributes, out EntityAttributeParameterDictionary parameters)
		{
			ValidationHelper.ValidateNotNullObject(meta, "meta");
			ValidationHelper.ValidateNotNullObject(attributes, "attributes");

			EntityScalarAttribute key = GetKey(meta);
			parameters = CreateParameters(attributes);
			List<string> sets = parameters.Where(p => p.Key != key).Select(p => p.Key.DataColumnName + " = :" + p.Value.Name).ToList();
			if (!parameters.ContainsKey(key))
			{
				parameters.Add(key, new Parameter(key.Code, key.Type, ParameterDirection.Input));
			}
			if (sets.Count == 0)
			{
				sets.Add(key.DataColumnName + " = :" + parameters[key].Name);
			}

			return string.Format("UPDATE {0} SET {1} WHERE {2} = :{3}", meta.DataObjectName, string.Join(", ", sets), key.DataColumnName, parameters[key].Name);
		}

		private static EntityAttributeParameterDictionary CreateParameters(IEnumerable<EntityScalarAttribute> attributes)
		{
			EntityAttributeParameterDictionary parameters = new EntityAttributeParameterDictionary();
			foreach (EntityScalarAttribute attribute in attributes)
			{
				parameters[attribute] = new Parameter(attribute.Code, attribute.Type, ParameterDirection.Input);
			}

			return parameters;
		}

		private static EntityScalarAttribute GetKey(EntityMeta meta)
		{
			if (meta.EntityKey == null || meta.EntityKey.Primary == null)
			{
				throw new InvalidOperationException(string.Format("Entity '{0}' has no key", meta.Code));
			}

			return meta.EntityKey.Primary;
		}

		#endregion Object changes

		#region Object queries

		public string GenerateSqlForObjectSelectQuery(SecurityToken token, string domain, ObjectSelectQuery query)
		{
			ValidationHelper.ValidateNotNullObject(query, "query");

			EntityMeta meta = GetRuntimeDALModel(token, domain).GetEntity(query.ObjectCode.Trim('@'));

			StringBuilder sql = new StringBuilder("SELECT ");
			if (query.Columns.Count == 0)
			{
				sql.Append(string.Join(", ", meta.Attributes.Select(a => "t." + a.DataColumnName)));
			}
			else
			{
				sql.Append(string.Join(", ", query.Columns.Select(c => ToSql(meta, c.Expression) + " AS " + c.Alias)));
			}

			sql.Append(" FROM ").Append(meta.DataObjectName).Append(" t");

			if (query.OrderBy.Count > 0)
			{
				sql.Append(" ORDER BY ").Append(string.Join(", ", query.OrderBy.Select(o =>
					ToSql(meta, o.Expression) + (o.Direction == OrderByDirection.Desc ? " DESC" : " ASC"))));
			}

			return sql.ToString();
		}

		/// <summary>
		/// Writes an expression: "@ENTITY.ATTRIBUTE@" becomes the column of the queried table, a constant its literal.
		/// </summary>
		private static string ToSql(EntityMeta meta, ObjectExpression expression)
		{
			if (expression.AttributeExpression == null)
			{
				return expression.ConstantValue.ToString();
			}

			string[] path = expression.AttributeExpression.Trim('@').Split(new[] { '.' }, 2);
			if (path.Length != 2 || !string.Equals(path[0], meta.Code, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException(string.Format("Attribute '{0}' is not an attribute of '{1}'", expression.AttributeExpression, meta.Code));
			}

			return "t." + meta.GetAttribute(path[1]).DataColumnName;
		}

		#endregion Object queries
	}

	/// <summary>
	/// Creates the persistence service of a domain.
	/// </summary>
	public class DirectPersistenceServiceProvider : IDirectPersistenceServiceProvider
	{
		/// <summary>
		/// Model file given to the provider, or null to take it from the domain's configuration.
		/// </summary>
		protected string ModelFile { get; set; }

		public DirectPersistenceServiceProvider()
		{
		}

		public DirectPersistenceServiceProvider(string modelFile)
		{
			ModelFile = modelFile;
		}

		public IDirectPersistenceService Create(IConfigurationAdapter configuration)
		{
			string modelFile = ModelFile;
			if (string.IsNullOrEmpty(modelFile))
			{
				ValidationHelper.ValidateNotNullObject(configuration, "configuration");

				string directory = ConvertHelper.SafeObjectToString(configuration.GetConfiguration(Consts.TENANT_CONFIGURATION_DIR));
				if (string.IsNullOrEmpty(directory))
				{
					throw new ConfigurationNotFoundException(Consts.TENANT_CONFIGURATION_DIR);
				}

				modelFile = Path.Combine(directory, "DALModel.xml");
			}

			return new DirectPersistenceService(modelFile);
		}
	}
}
