/*
 * Carries the token, domain, version code and persistence service used to process a command, and
 * loads the matching data-access model when it is first read.
 */
using TELRARA.Persistence.Common.Domain;
using TELRARA.Persistence.Common.Services;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.Framework.Util;
using TELRARA.Framework.Security;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
	public class ProcessCommandContext
	{
		private DALModel designModelField;

		private DALModel runtimeModelField;

		private SecurityToken tokenField;

		private string domainField;

		private string versionCodeField;

		private IDirectPersistenceService persistenceServiceField;

		public SecurityToken Token
		{
			get => tokenField;
			set => tokenField = value;
		}

		public string Domain
		{
			get => domainField;
			set => domainField = value;
		}

		public string VersionCode
		{
			get => versionCodeField;
			set => versionCodeField = value;
		}

		public IDirectPersistenceService PersistenceService
		{
			get => persistenceServiceField;
			set => persistenceServiceField = value;
		}

		/// <summary>
		/// A null or empty VersionCode selects the runtime model for Domain; otherwise the
		/// design-time model for VersionCode is used. Each model is fetched once and cached in its
		/// own field, so changing Token or Domain later does not reload a model already cached.
		/// </summary>
		public DALModel Model
		{
			get
			{
				if (string.IsNullOrEmpty(VersionCode))
				{
					if (runtimeModelField == null)
					{
						runtimeModelField = PersistenceService.GetRuntimeDALModel(Token, Domain);
					}

					return runtimeModelField;
				}
				else
				{
					if (designModelField == null)
					{
						designModelField = PersistenceService.GetDesigntimeDALModel(Token, VersionCode);
					}

					return designModelField;
				}
			}
		}

		public ProcessCommandContext(SecurityToken token, string domain, string versionCode, IDirectPersistenceService persistenceService)
		{
			// VersionCode is not validated, since a null or empty value is what selects the
			// runtime model.
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(persistenceService, "persistenceService");
			Token = token;
			Domain = domain;
			VersionCode = versionCode;
			PersistenceService = persistenceService;
		}
	}
}
