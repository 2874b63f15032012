/*
 * Runs persistence operations on domain objects: the persistence service generates SQL and its
 * parameters from the object's entity metadata, then each method wraps that SQL in a data command,
 * fills in key or attribute values from the object, and executes it through the data access
 * adapter. Both collaborators are built once in the constructor from the same configuration
 * adapter, and every command plus the three transaction methods goes through that single adapter
 * instance. The transaction methods only delegate to the adapter. Operations that set "primaryId"
 * or "foreignId" depend on the generated parameter collection containing parameters with those
 * names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Common.Domain.Condition;
using TELRARA.Persistence.Common.Domain.Entity;
using TELRARA.Persistence.Common.Domain.Instance;
using TELRARA.Persistence.Common.Domain.Query;
using TELRARA.Persistence.Common.Services;
using Object = TELRARA.Persistence.Common.Domain.Instance.Object;

namespace TELRARA.QUAVABEX.Services
{
	/// <summary>
	/// Servicio de acceso persistente a los objetos del dominio.
	/// </summary>
	public class ObjectContextExecutorService : IObjectContextExecutorService
	{
		/// <summary>
		/// Obtiene o asigna el adaptador de configuración.
		/// </summary>
		protected IConfigurationAdapter ConfigurationAdapter
		{
			get;
			set;
		}

		/// <summary>
		/// Obtiene o asigna el adaptador de acceso a datos.
		/// </summary>
		protected IDbAdapter DbAdapter
		{
			// Every data command issued by this service and all transaction calls use this one
			// instance, so work done between StartTransaction and Commit or Rollback shares
			// whatever transaction state the adapter keeps.
			get;
			set;
		}

		/// <summary>
		/// Obtiene o asigna el servicio de persistencia.
		/// </summary>
		protected IDirectPersistenceService PersistenceService
		{
			get;
			set;
		}

		/// <summary>
		/// Constructor de <see cref="ObjectContextExecutorService"/>.
		/// </summary>
		/// <param name="configurationAdapter">Adaptador de configuración.</param>
		/// <param name="persistenceServiceProvider">Proveedor del servicio de persistencia.</param>
		/// <param name="dbAdapterProvider">Proveedor del adaptador de acceso a datos.</param>
		public ObjectContextExecutorService(IConfigurationAdapter configurationAdapter, IDirectPersistenceServiceProvider persistenceServiceProvider, IDbAdapterProvider dbAdapterProvider)
		{
			ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
			ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");
			ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");

			this.ConfigurationAdapter = configurationAdapter;
			// Both the adapter and the persistence service are created once per service instance
			// from the same configuration adapter, so they see the same configuration.
			this.DbAdapter = dbAdapterProvider.Create(configurationAdapter);
			this.PersistenceService = persistenceServiceProvider.Create(configurationAdapter);
		}

		/// <summary>
		/// Inicia una transacción global.
		/// </summary>
		public void StartTransaction()
		{
			// Delegates directly to the adapter; this class keeps no transaction state of its own.
			this.DbAdapter.StartTransaction();
		}

		/// <summary>
		/// Confirma la transacción global.
		/// </summary>
		public void Commit()
		{
			this.DbAdapter.CommitTransaction();
		}

		/// <summary>
		/// Descarta los cambios realizados durante la transacción global y libera sus recursos.
		/// </summary>
		public void Rollback()
		{
			this.DbAdapter.RollbackTransaction();
		}

		/// <summary>
		/// Obtiene la cantidad de objetos dependientes.
		/// </summary>
		/// <param name="token">Token de seguridad.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="source">Objeto líder del vínculo.</param>
		/// <param name="associations">Asociaciones a mantener.</param>
		/// <returns>Número de objetos dependientes.</returns>
		public long GetCountOfDependentObjects(SecurityToken token, string domain, Object source, IEnumerable<EntityAssociation> associations)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullObject(source, "source");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(associations, "associations");

			ParameterCollection parameters = null;
			string generatedSql; 
			
			// Besides filling the out values, the call reports whether a query is needed at all;
			// when it returns false, the method answers 0 without touching the database.
			bool auxiliarSql = this.PersistenceService.GenerateSqlForGetCountOfDependentObjects(token, domain, source.Meta, associations, out generatedSql, out parameters);

			if (auxiliarSql)
			{
				var dataCommand = new ScalarSqlDataCommand {						
						Code = "GetCountOfDependentObjects",
						Name = "GetCountOfDependentObjects",
						CommandText = generatedSql,						
						CommandType = CommandType.Text,
                        ParameterCollection = new ParameterCollection(parameters)
				};

                // The generated parameters must include one named "primaryId". Its value is set on
                // the same collection that is passed to the adapter below, so the source object's
                // key reaches execution.
                var primaryId = parameters.GetParameterByName("primaryId");
				primaryId.Value = source.Key;

				// The scalar command is executed through ExecuteNonReader, and its result is
				// converted to a long, so the count comes from whatever single value the generated
				// SQL yields.
				var result = this.DbAdapter.ExecuteNonReader(token, domain, dataCommand, parameters, null);
				return result.AsLong();
			}
			else
			{
				return 0;
			}

		}

		/// <summary>
		/// Obtiene los objetos dependientes.
		/// </summary>
		/// <param name="token">Token de seguridad.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="source">Objeto líder del vínculo.</param>
        /// <param name="association">Asociación a mantener.</param>
		/// <returns>Objetos dependientes.</returns>
		public ObjectCollection GetDependentObjects(SecurityToken token, string domain, Object source, EntityAssociation association)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullObject(source, "source");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(association, "association");

            ParameterCollection parameters = null;
			// The collection is typed by the entity at the other end of the association as seen
			// from the source's entity, because the loaded rows belong to the dependent side, not
			// to the source.
			var result = new ObjectCollection(association.GetOppositeEnd(source.Meta));

            // Unlike the count method, there is no flag here: SQL is always generated and
            // executed.
            string generatedSql = this.PersistenceService.GenerateSqlForLoadOfDependentObjects(token, domain, source.Meta, association, out parameters);            

			var dataCommand = new ReaderSqlDataCommand {					
					Code = "SqlForLoadOfDependentObjects",
					Name = "SqlForLoadOfDependentObjects",
					CommandText = generatedSql,
					CommandType = CommandType.Text,
                    ParameterCollection = new ParameterCollection(parameters)
			};			

            // Only the source key is bound, so the generated query filters dependents by the
            // leader object's identity.
            var primaryId = parameters.GetParameterByName("primaryId");
            primaryId.Value = source.Key;

			ReaderResult valueResult = this.DbAdapter.ExecuteReader(token, domain, dataCommand, parameters, null);

			// Rows come from the primary result set of the reader result; any other result sets
			// are ignored here.
			result.Load(valueResult.Primary);

			return result;
		}		

		
		///<summary>
		/// Elimina el Vínculo.
		/// </summary>
		/// <param name="token">Token de seguridad.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="source">Objeto del vínculo.</param>
		/// <param name="target">Objeto del vínculo.</param>
		/// <param name="association">Asociación a eliminar.</param>
		public void UnlinkObjects(SecurityToken token, string domain, Object source, Object target, EntityAssociation association)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullObject(source, "source");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(association, "association");

            ParameterCollection parameters = null;
			var result = new ObjectCollection(association.GetOppositeEnd(source.Meta));

           
            // The generated SQL removes the link between the two objects identified by "primaryId"
            // and "foreignId", both of which must be present in the generated parameters.
            string generatedSql = this.PersistenceService.GenerateSqlForUnlinkObjects(token, domain, source.Meta, association, out parameters);
            
            var dataCommand = new NonQuerySqlDataCommand {				
					Code = "SqlForLoadOfDependentObjects",
					Name = "SqlForLoadOfDependentObjects",
					CommandText = generatedSql,
					CommandType = CommandType.Text,
                    ParameterCollection = new ParameterCollection(parameters)
			};			

            var primaryId = parameters.GetParameterByName("primaryId");
            primaryId.Value = source.Key;			

            // The foreign side of the link is taken from the target object's key.
            var foreignId = parameters.GetParameterByName("foreignId");
            foreignId.Value = target.Key;

            this.DbAdapter.ExecuteNonReader(token, domain, dataCommand, parameters, null);
		}

		/// <summary>
		/// Elimina el objeto.
		/// </summary>
		/// <param name="token">Token de seguridad.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="source">Objeto a eliminar.</param>
		public void DeleteObject(SecurityToken token, string domain, Object source)
		{
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(source, "source");

			ParameterCollection parameters = null;						

            // Deletion is driven only by the entity metadata and the object's key; no attribute
            // values are bound.
            string generatedSql = this.PersistenceService.GenerateSqlForObjectDelete(token, domain, source.Meta, out parameters);

            var dataCommand = new NonQuerySqlDataCommand {			
					Code = "SqlForLoadOfDependentObjects",
					Name = "SqlForLoadOfDependentObjects",
					CommandText = generatedSql,
					CommandType = CommandType.Text,
                    ParameterCollection = new ParameterCollection(parameters)
			};
			
			var primaryId = parameters.GetParameterByName("primaryId");
            primaryId.Value = source.Key;

            this.DbAdapter.ExecuteNonReader(token, domain, dataCommand, parameters, null);
		}


		/// <summary>
		/// Agrega el objeto.
		/// </summary>
		/// <param name="token">Token de seguridad.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="source">Objeto a agregar.</param>		
		public void AddObject(SecurityToken token, string domain, Object source)
		{
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(source, "source");

            // Only entity scalar attributes are written; any attribute not returned by this call
            // is left out of the generated insert.
            var attributesToCreate = source.Attributes.GetEntityScalarAttributes();
            EntityAttributeParameterDictionary attrtibuteParameters;
            // The out dictionary maps each requested attribute to the parameter the generated SQL
            // expects for it. The flat list fed to the command and the adapter is taken from this
            // dictionary.
            string generatedSql = this.PersistenceService.GenerateSqlForObjectCreate(token, domain, source.Meta, attributesToCreate, out attrtibuteParameters);

            var parameters = attrtibuteParameters.GetParameters();

            var dataCommand = new NonQuerySqlDataCommand {
                Code = "SqlForObjectCreate",
                Name = "SqlForObjectCreate",
                CommandText = generatedSql,
                CommandType = CommandType.Text,
                ParameterCollection = new ParameterCollection(parameters)
            };                        

            foreach (var attribute in attributesToCreate)
            {
                // Values are copied into the dictionary's parameters after the command object is
                // built. The same parameter objects are reached through the collection passed to
                // ExecuteNonReader.
                var parameter = attrtibuteParameters[attribute];
                parameter.Value = source[attribute].Value;
            }
                        
            // The returned result is not used; the insert is done only for its side effect.
            var valueResult = this.DbAdapter.ExecuteNonReader(token, domain, dataCommand, parameters, null);
		}

		/// <summary>
		/// Actualiza el objeto.
		/// </summary>
		/// <param name="token">Token de seguridad.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="source">Objeto a actualizar.</param>
		public void UpdateObject(SecurityToken token, string domain, Object source)
		{
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(source, "source");

            // The same scalar attribute selection as the insert is used, so every scalar attribute
            // is rewritten on each update.
            var attributesToUpdate = source.Attributes.GetEntityScalarAttributes();
            EntityAttributeParameterDictionary attrtibuteParameters;
            string generatedSql = this.PersistenceService.GenerateSqlForObjectUpdate(token, domain, source.Meta, attributesToUpdate, out attrtibuteParameters);

            var parameters = attrtibuteParameters.GetParameters();

            var dataCommand = new NonQuerySqlDataCommand {
                Code = "SqlForObjectUpdate",
                Name = "SqlForObjectUpdate",
                CommandText = generatedSql,
                CommandType = CommandType.Text,
                ParameterCollection = new ParameterCollection(parameters)
            };

            // For example, with attributes Name and Age, the parameters mapped to Name and Age
            // receive source[Name].Value and source[Age].Value before the key is bound.
            foreach (var attribute in attributesToUpdate)
            {
                var parameter = attrtibuteParameters[attribute];
                parameter.Value = source[attribute].Value;
            }            

            // Bound after the loop, so if the primary key attribute is also among the scalar
            // attributes, its loop value is overwritten with source.Key. The key attribute is
            // looked up in the dictionary through the entity key's primary member cast to a scalar
            // attribute.
            var primaryParameter = attrtibuteParameters[source.Meta.EntityKey.Primary as EntityScalarAttribute];
            primaryParameter.Value = source.Key;

			this.DbAdapter.ExecuteNonReader(token, domain, dataCommand, parameters, null);
		}
    }
}
