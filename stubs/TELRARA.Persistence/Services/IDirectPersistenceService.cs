// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: its service interfaces.
using System.Collections.Generic;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Persistence.Common.Domain;
using TELRARA.Persistence.Common.Domain.Entity;
using TELRARA.Persistence.Common.Domain.Instance;
using TELRARA.Persistence.Common.Domain.Query;
using TELRARA.Persistence.Query.ObjectQuery;
using Object = TELRARA.Persistence.Common.Domain.Instance.Object;

namespace TELRARA.Persistence.Common.Services
{
	/// <summary>
	/// Gives the DAL model of a domain and the SQL of object queries and object changes.
	/// Generated statements take :name parameters; the key of the source object is :primaryId,
	/// the key of a linked object :foreignId.
	/// </summary>
	public interface IDirectPersistenceService
	{
		bool GenerateSqlForGetCountOfDependentObjects(SecurityToken token, string domain, EntityMeta meta, IEnumerable<EntityAssociation> associations, out string sql, out ParameterCollection parameters);

		string GenerateSqlForLoadOfDependentObjects(SecurityToken token, string domain, EntityMeta meta, EntityAssociation association, out ParameterCollection parameters);

		string GenerateSqlForUnlinkObjects(SecurityToken token, string domain, EntityMeta meta, EntityAssociation association, out ParameterCollection parameters);

		string GenerateSqlForObjectDelete(SecurityToken token, string domain, EntityMeta meta, out ParameterCollection parameters);

		string GenerateSqlForObjectCreate(SecurityToken token, string domain, EntityMeta meta, IEnumerable<EntityScalarAttribute> attributes, out EntityAttributeParameterDictionary parameters);

		string GenerateSqlForObjectUpdate(SecurityToken token, string domain, EntityMeta meta, IEnumerable<EntityScalarAttribute> attributes, out EntityAttributeParameterDictionary parameters);

		string GenerateSqlForObjectSelectQuery(SecurityToken token, string domain, ObjectSelectQuery query);

		DALModel GetRuntimeDALModel(SecurityToken token, string domain);

		DALModel GetDesigntimeDALModel(SecurityToken token, string versionCode);

		void PurgeDomainCache(SecurityToken token, string domain);
	}

	/// <summary>
	/// Creates the persistence service of a domain.
	/// </summary>
	public interface IDirectPersistenceServiceProvider
	{
		IDirectPersistenceService Create(IConfigurationAdapter configuration);
	}

	/// <summary>
	/// Runs object changes against the database of a domain.
	/// </summary>
	public interface IObjectContextExecutorService
	{
		void StartTransaction();

		void Commit();

		void Rollback();

		long GetCountOfDependentObjects(SecurityToken token, string domain, Object source, IEnumerable<EntityAssociation> associations);

		ObjectCollection GetDependentObjects(SecurityToken token, string domain, Object source, EntityAssociation association);

		void UnlinkObjects(SecurityToken token, string domain, Object source, Object target, EntityAssociation association);

		void DeleteObject(SecurityToken token, string domain, Object source);

		void AddObject(SecurityToken token, string domain, Object source);

		void UpdateObject(SecurityToken token, string domain, Object source);
	}

	/// <summary>
	/// Creates the object context executor service of a domain.
	/// </summary>
	public interface IObjectContextExecutorServiceProvider
	{
		IObjectContextExecutorService Create(IConfigurationAdapter configuration);
	}
}
