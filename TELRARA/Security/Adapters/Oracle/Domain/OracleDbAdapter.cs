/*
 * Reads and changes domains and their logins in an Oracle database through stored procedures. Each
 * public method checks its arguments, opens the connection, delegates to a matching Internal
 * method, passes any failure to HandleException before rethrowing it, and closes the connection in
 * a finally block. The Internal methods build a command with named parameters, execute it and read
 * the procedure's integer return value: 0 means success, and other codes become typed domain or
 * login exceptions. Lookups receive their rows through a ref cursor output parameter, which
 * CreateDomainFromReader and CreateLoginFromReader turn into DomainInfo and LoginInfo objects. The
 * HandleException override skips the base handling for the two not-found exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.Domain;
using TELRARA.Security.Common.Exceptions.DomainLogin;
using TELRARA.Security.Exceptions;
using TELRARA.Framework.Util;
using TELRARA.Framework.Service.Exceptions;

namespace TELRARA.Security.Adapters.Oracle.Domain
{
	public class OracleDbAdapter 
		: BaseDatabaseAdapter
		, IDomainAdapter
	{
		public OracleDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context)
			: base(configuration, context)
		{
		}

		public override DbProviderFactory CreateProviderFactory()
		{
			return new OracleClientFactory();
		}
		
		#region Domains

		/// <summary>
		/// Retrieves a Domain based on its code
		/// </summary>
		/// <param name="domain">Domain code</param>
		/// <returns>Retrieved Domain object, null if none is found</returns>
		public DomainInfo GetDomain(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			try
			{
				OpenConnection();
				// A missing domain is never returned as null: GetDomainInternal throws
				// DomainNotFoundException, which HandleException skips before the bare throw
				// passes it to the caller.
				return GetDomainInternal(domain);
			}
			catch (Exception ex)
			{
				// HandleException runs first, then the bare throw rethrows the original exception
				// with its stack trace intact; the finally closes the connection whether the call
				// returned or threw.
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
		}

		/// <summary>
		/// Retrieves all the existing domains
		/// </summary>
		public IEnumerable<DomainInfo> GetDomains()
		{
			try
			{
				OpenConnection();
				// GetDomainsInternal builds the whole array before returning, so no rows are read
				// after the finally below closes the connection.
				return GetDomainsInternal();
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
		}

        /// <summary>
        /// Creates a domain
        /// </summary>
        /// <param name="info">The domain information</param>
        /// <returns>The code of the created domain</returns>
        public string CreateDomain(DomainInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");

            try
            {
                OpenConnection();
                // On success the result is info.Code as passed in, not a value produced by the
                // database.
                return CreateDomainInternal(info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        ///     Update the information of a domain.
        /// </summary>
        /// <param name="domain">The domain code to be updated.</param>
        /// <param name="info">The new domain information.</param>
        public void UpdateDomain(string domain, DomainInfo info)
        {
            // Only info is checked here; domain goes unchecked to the V_CODE parameter and becomes
            // the key of the update.
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                UpdateDomainInternal(domain, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

		/// <summary>
		/// Deletes a domain.
		/// </summary>
		/// <param name="domain">The domain code to be deleted.</param>
		public void DeleteDomain(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			try
			{
				OpenConnection();
				DeleteDomainInternal(domain);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
		}

		#endregion // Domains

		#region Logins

		/// <summary>
        /// Creates a login for the specified domain
        /// </summary>
        /// <param name="domain">The domain where the login is to be created</param>
        /// <param name="login">The login name to be createed</param>
        /// <param name="loginType">The login type for the login</param>
        /// <exception cref="CreateDomainLoginException">Fatal exception with an unexpected internal error to act as a domain.</exception>
        /// <exception cref="DomainNotFoundException">Domain does not exists</exception>
        /// <exception cref="AmbiguousDomainFoundException">More than 1 domain found</exception>
        /// <exception cref="DomainLoginAlreadyExistsException">The domain login already exists</exception>
        /// <returns>The login id assigned</returns>
        public string CreateDomainLogin(
		    string domain,
		    string login,
		    LoginType loginType
		    )
        {
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(login, "login");

			try
			{
				OpenConnection();
				// On success the returned value is the login argument itself.
				return CreateDomainLoginInternal(domain, login, loginType);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
        }
        /// <summary>
        /// Callable on its own, but within this class it runs only after CreateDomainLogin has
        /// called OpenConnection.
        /// </summary>
        public string CreateDomainLoginInternal(
            string domain,
            string login,
            LoginType loginType
            )
        {
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEDOMAINLOGIN");

			OracleParameter pDomain = new OracleParameter("V_DOMAIN", OracleDbType.Varchar2, 255){ Value = domain };
			cmd.Parameters.Add(pDomain);
			OracleParameter pLogin = new OracleParameter("V_LOGIN", OracleDbType.Varchar2, 255){ Value = login };
			cmd.Parameters.Add(pLogin);
			// The enum is sent as its integer value.
			OracleParameter pLoginType = new OracleParameter("V_LOGINTYPE", OracleDbType.Int32){ Value = (int)loginType };
			cmd.Parameters.Add(pLoginType);

			// The ReturnValue parameter receives the stored function's result, which is read below
			// as the status code.
			OracleParameter pErrorCode = new OracleParameter("v_ErrorCode", OracleDbType.Int32)
			                             	{Direction = ParameterDirection.ReturnValue};
			cmd.Parameters.Add(pErrorCode);

			int result;
            try
            {
                cmd.ExecuteNonQuery();

                // ODP.NET hands back numeric parameter values as OracleDecimal, hence the cast
                // before converting to int.
                result = ((OracleDecimal)pErrorCode.Value).ToInt32();
                if (result == 0)
                {
					return login;
                }

                // Here 1020 and 1021 refer to the domain; for example code 1004 for domain "D1"
                // and login "user1" throws DomainLoginAlreadyExistsException("D1", "user1"), and
                // any unlisted code becomes CreateDomainLoginException carrying that code.
                switch (result)
                {
                    case 1020:
                        throw new DomainNotFoundException(domain);
                    case 1021:
                        throw new AmbiguousDomainFoundException(domain);
                    case 1004:
                        throw new DomainLoginAlreadyExistsException(domain,login);
                    default:
                        throw new CreateDomainLoginException("Create domain login failed", result);
                }
            }
            catch (OracleException ex)
            {
                // Both catch clauses rethrow unchanged, so exceptions thrown by the switch reach
                // CreateDomainLogin as thrown.
                throw;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the specified login for the specified domain
		/// </summary>
		/// <param name="domain">The domain where the login is to be updated</param>
		/// <param name="oldLogin">The current login name to be updated</param>
		/// <param name="newLogin">The new login name to be updated</param>
		/// <returns>The login id assigned</returns>
		public string UpdateDomainLogin(
			string domain,
			string oldLogin,
			string newLogin
			)
		{
			// domain is not checked here and goes as-is to V_DOMAIN.
			ValidationHelper.ValidateNotNullString(oldLogin, "oldLogin");
			ValidationHelper.ValidateNotNullString(newLogin, "newLogin");

			try
			{
				OpenConnection();
				// On success the new login name is returned.
				return UpdateDomainLoginInternal(domain, oldLogin, newLogin);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
		}
		
		/// <summary>
		/// Deletes a login esablished for a domain login
		/// </summary>
		/// <param name="domain">The domain where the login is to be deleted from</param>
		/// <param name="login">The login name to be deleted</param>
		/// <exception cref="DomainLoginNotFoundException">Domain Login does not exists</exception>
		/// <exception cref="DeleteDomainLoginException">Fatal exception with an unexpected internal error to act as a domain.</exception>
		public void DeleteDomainLogin(string domain, string login)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(login, "login");

			try
			{
				OpenConnection();
				DeleteDomainLoginInternal(domain, login);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
        }
        /// <summary>
        /// Runs only after DeleteDomainLogin has opened the connection.
        /// </summary>
        public void DeleteDomainLoginInternal(string domain, string login)
        {
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEDOMAINLOGIN");

			OracleParameter pDomain = new OracleParameter("V_DOMAIN", OracleDbType.Varchar2, 255){ Value = domain };
			cmd.Parameters.Add(pDomain);

			OracleParameter pLogin = new OracleParameter("V_LOGIN", OracleDbType.Varchar2, 255){ Value = login };
			cmd.Parameters.Add(pLogin);

			OracleParameter pErrorCode = new OracleParameter("v_ErrorCode", OracleDbType.Int32)
			                             	{Direction = ParameterDirection.ReturnValue};
			cmd.Parameters.Add(pErrorCode);

            try
            {
                cmd.ExecuteNonQuery();
                int result = ((OracleDecimal)pErrorCode.Value).ToInt32();

                if (result == 0)
                    return;

                // The codes differ from create: 11020 and 11021 concern the domain, while 1020 and
                // 1021 concern the login, so code 1020 throws DomainLoginNotFoundException(domain,
                // login) rather than DomainNotFoundException.
                switch (result)
                {
                    case 11020:
                        throw new DomainNotFoundException(domain);
                    case 11021:
                        throw new AmbiguousDomainFoundException(domain);
					case 1020:
						throw new DomainLoginNotFoundException(domain, login);
					case 1021:
						throw new AmbiguousDomainLoginFoundException(domain);
                    default:
                        throw new DeleteDomainLoginException( string.Format("Delete domain login failed. Error '{0}'", result), result);
                }
            }
            catch (OracleException ex)
            {
                // OracleException is rethrown unwrapped here, whereas GetDomainInternal and
                // DeleteDomainInternal wrap it in DbAdapterException.
                throw;
            }
		}

		/// <summary>
		/// Deletes a login esablished for a domain login including all the users
		/// </summary>
		/// <param name="domain">The domain where the login is to be purged</param>
		/// <param name="login">The login name to be purged</param>
		/// <exception cref="DomainLoginNotFoundException">Domain Login does not exists</exception>
		/// <exception cref="PurgeDomainLoginException">Fatal exception with an unexpected internal error to act as a domain.</exception>
		public void PurgeDomainLogin(string domain, string login)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(login, "login");

			try
			{
				OpenConnection();
				PurgeDomainLoginInternal(domain, login);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
        }
        /// <summary>
        /// Uses the same code scheme as DeleteDomainLoginInternal, but calls a different procedure
        /// and reports unlisted codes as PurgeDomainLoginException.
        /// </summary>
        public void PurgeDomainLoginInternal(string domain, string login)
        {
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEDOMAINLOGIN");

			OracleParameter pDomain = new OracleParameter("V_DOMAIN", OracleDbType.Varchar2, 255){ Value = domain };
			cmd.Parameters.Add(pDomain);

			OracleParameter pLogin = new OracleParameter("V_LOGIN", OracleDbType.Varchar2, 255){ Value = login };
			cmd.Parameters.Add(pLogin);

			OracleParameter pErrorCode = new OracleParameter("v_ErrorCode", OracleDbType.Int32)
			                             	{Direction = ParameterDirection.ReturnValue};
			cmd.Parameters.Add(pErrorCode);

            try
            {
                cmd.ExecuteNonQuery();
                int result = ((OracleDecimal)pErrorCode.Value).ToInt32();

                if (result == 0)
                    return;

                switch (result)
                {
                    case 11020:
                        throw new DomainNotFoundException(domain);
                    case 11021:
                        throw new AmbiguousDomainFoundException(domain);
					case 1020:
						throw new DomainLoginNotFoundException(domain, login);
					case 1021:
						throw new AmbiguousDomainLoginFoundException(domain);
                    default:
                        throw new PurgeDomainLoginException( string.Format("Purge domain login failed. Error '{0}'", result), result);
                }
            }
            catch (OracleException ex)
            {
                throw;
            }
		}

		/// <summary>
		/// Retrieves the domain of the specified login
		/// </summary>
		/// <param name="login">Login identity</param>
		public virtual DomainInfo GetDomainByLogin(string login)
		{
			ValidationHelper.ValidateNotNullString(login, "login");

			try
			{
				OpenConnection();
				// Both GetDomainByLogin and GetLoginTypeByLogin run the same lookup procedure and
				// keep different halves of its result.
				return GetDomainByLoginInternal(login);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
		}

		/// <summary>
		/// Retrieves the login type of the specified login
		/// </summary>
		/// <param name="login">Login identity</param>
		public LoginType GetLoginTypeByLogin(string login)
		{
			ValidationHelper.ValidateNotNullString(login, "login");

			try
			{
				OpenConnection();
				return GetLoginTypeByLoginInternal(login);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				CloseConnection(false);
			}
		}

		#endregion // Logins

		#region Internal

		#region Domains

		/// <summary>
		/// Checks domain again because derived classes can call this method without going through
		/// GetDomain.
		/// </summary>
		protected DomainInfo GetDomainInternal(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETDOMAIN");

			OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_DomainId", 255, domain);
			// The procedure returns its rows through this ref cursor; its Value is an
			// OracleRefCursor once the command has executed.
			OracleParameter pDomainCursor = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
			OracleParameter pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

			try
			{
				cmd.ExecuteNonQuery();
				// The OracleDecimal status is unwrapped to its decimal Value before being
				// converted to int.
				int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)((OracleParameter)pErrorCode).Value).Value);
				if (result == 0)
				{
					// The cursor is opened only on status 0, and only its first row is used; the
					// using block disposes the reader.
					using (OracleDataReader reader = ((OracleRefCursor)((OracleParameter)pDomainCursor).Value).GetDataReader())
					{
						// Status 0 with no rows still throws DomainNotFoundException, the same
						// exception as status 1020.
						if (!reader.Read())
							throw new DomainNotFoundException(domain);
						else
							return CreateDomainFromReader(reader);
					}
				}

				// 1020 means not found and 1021 means more than one match; any other code becomes
				// DomainDbAdapterException carrying that code.
				if (result == 1020)
				{
					throw new DomainNotFoundException(domain);
				}
				else if (result == 1021)
				{
					throw new AmbiguousDomainFoundException(domain);
				}
				else
				{
					throw new DomainDbAdapterException(result);
				}
			}
			catch (OracleException ex)
			{
				// Oracle errors are wrapped with the operation label "GetDomain".
				throw new DbAdapterException("GetDomain", ex);
			}
		}

		/// <summary>
		/// Only the cursor rows are used to build the result.
		/// </summary>
		protected IEnumerable<DomainInfo> GetDomainsInternal()
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETDOMAINS");

			OracleParameter pDomainCursor = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
			OracleParameter pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

			try
			{
				List<DomainInfo> domainInfos = new List<DomainInfo>();
				cmd.ExecuteNonQuery();

				using (OracleDataReader reader = ((OracleRefCursor)((OracleParameter)pDomainCursor).Value).GetDataReader())
				{
					while (reader.Read())
					{
						// Rows whose first column is DBNull are skipped instead of producing an
						// empty DomainInfo.
						if (!reader.IsDBNull(0))
							domainInfos.Add(CreateDomainFromReader(reader));
					}
				}

				return domainInfos.ToArray();
			}
			catch (OracleException ex)
			{
				// Errors are labelled "GetDomain" here as well.
				throw new DbAdapterException("GetDomain", ex);
			}
		}

		protected DomainInfo GetDomainByLoginInternal(string login)
		{
			DomainInfo domainInfo;
			LoginInfo loginInfo;
			GetDomainLoginByLoginInternal(login, out domainInfo, out loginInfo);
			return domainInfo;
		}

		/// <summary>
		/// loginInfo is non-null on every normal return, since each non-success path in
		/// GetDomainLoginByLoginInternal throws.
		/// </summary>
		protected LoginType GetLoginTypeByLoginInternal(string login)
		{
			DomainInfo domainInfo;
			LoginInfo loginInfo;
			GetDomainLoginByLoginInternal(login, out domainInfo, out loginInfo);
			return loginInfo.LoginType;
		}

		/// <summary>
		/// out parameters are set to null up front, so they are definitely assigned before any
		/// branch.
		/// </summary>
		protected void GetDomainLoginByLoginInternal(string login, out DomainInfo domainInfo, out LoginInfo loginInfo)
		{
			domainInfo = null;
			loginInfo = null;

			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETDOMAINBYLOGIN");

			// The login is bound to v_LoginId, so the lookup runs across all domains.
			OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_LoginId", 255, login);
			OracleParameter pDomainCursor = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
			OracleParameter pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

			try
			{
				cmd.ExecuteNonQuery();
				int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)((OracleParameter)pErrorCode).Value).Value);
				if (result == 0)
				{
					using (OracleDataReader reader = ((OracleRefCursor)((OracleParameter)pDomainCursor).Value).GetDataReader())
					{
						if (!reader.Read())
						{
							throw new DomainNotFoundForLoginException(login);
						}
						else
						{
							// One cursor row feeds both objects, so the procedure must return the
							// domain columns as well as LOGIN and LOGINTYPE; a missing column name
							// makes the reader indexer throw IndexOutOfRangeException.
							domainInfo = CreateDomainFromReader(reader);
							loginInfo = CreateLoginFromReader(reader);
						}
					}
				}
				else
				{
					// These exceptions are login-oriented: 1020 means no domain login for this
					// login and 1021 means several were found, while status 0 with no row throws
					// DomainNotFoundForLoginException.
					if (result == 1020)
					{
						throw new DomainLoginNotFoundForLoginException(login);
					}
					else if (result == 1021)
					{
						throw new AmbiguousDomainLoginFoundForLoginException(login);
					}
					else
					{
						throw new DomainDbAdapterException(result);
					}
				}
			}
			catch (OracleException ex)
			{
				// Oracle errors are wrapped with the label "GetDomainByLogin".
				throw new DbAdapterException("GetDomainByLogin", ex);
			}
		}

        /// <summary>
        /// Sends every DomainInfo field, with Profile bound as a large text parameter instead of a
        /// 255-character string.
        /// </summary>
        public string CreateDomainInternal(DomainInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEDOMAIN");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, info.ModifiedBy);
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", info.Profile);

            var pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(
                cmd
                , "v_ErrorCode"
                , OracleDbType.Int32
                , 0
                , null
                , ParameterDirection.ReturnValue
                );

            int result;
            try
            {
                cmd.ExecuteNonQuery();

                // Status 0 returns the caller's code unchanged.
                result = ((OracleDecimal) pErrorCode.Value).ToInt32();

                if (result == 0)
                {
                    return info.Code;
                }

                var code = ConvertHelper.SafeObjectToInt(((OracleDecimal)pErrorCode.Value).Value);
                if (code == 0)
                {
                    return info.Code;
                }

                // 1004 means the code is already taken, for example info.Code "D1" throws
                // DomainAlreadyExistsException("D1"); any other code becomes CreateDomainException
                // carrying that code.
                switch (code)
                {
                    case 1004:
                        throw new DomainAlreadyExistsException(info.Code);
                    default:
                        throw new CreateDomainException("Create domain failed", code);
                }
            }
            catch (OracleException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The key comes from code, and domain.Code is never sent, so this path cannot change a
        /// domain's code; created and modified fields are all passed to the procedure.
        /// </summary>
        public void UpdateDomainInternal(string code, DomainInfo domain)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEDOMAIN");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, domain.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", domain.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, domain.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", domain.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, domain.ModifiedBy);
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", domain.Profile);

			OracleParameter pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

			try
			{
				cmd.ExecuteNonQuery();
				int result = ((OracleDecimal)pErrorCode.Value).ToInt32();
				if (result == 0)
				{
					return;
				}

				// Same mapping as GetDomainInternal, except that unlisted codes become
				// UpdateDomainException with the code in both the message and the exception.
				if (result == 1020)
				{
					throw new DomainNotFoundException(code);
				}
				else if (result == 1021)
				{
					throw new AmbiguousDomainFoundException(code);
				}
				else
				{
                    throw new UpdateDomainException(string.Format("Update domain failed. Error '{0}'", result), result);
				}
			}
			catch (OracleException ex)
			{
				// OracleException and domain exceptions alike are rethrown unchanged.
				throw;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Runs only after DeleteDomain has opened the connection.
		/// </summary>
		public void DeleteDomainInternal(string code)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEDOMAIN");
			OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
			OracleParameter pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

			try
			{
				cmd.ExecuteNonQuery();
				int result = ((OracleDecimal)pErrorCode.Value).ToInt32();
				if (result == 0)
				{
					return;
				}

				if (result == 1020)
				{
					throw new DomainNotFoundException(code);
				}
				else if (result == 1021)
				{
					throw new AmbiguousDomainFoundException(code);
				}
				else
				{
					// The message carries both the domain code and the status, for example "Delete
					// domain failed. Domain:'D1' Error '5'" for code D1 and status 5.
					throw new DeleteDomainException(string.Format("Delete domain failed. Domain:'{0}' Error '{1}'", code, result), result);
				}
			}
			catch (OracleException ex)
			{
				// Unlike UpdateDomainInternal, Oracle errors here are wrapped in
				// DbAdapterException together with the domain code.
				throw new DbAdapterException(string.Format("Delete domain failed. Domain:'{0}'", code), ex);
			}
		}

		#endregion // Domains

		#region Logins

		/// <summary>
		/// Uses the same code scheme as DeleteDomainLoginInternal: 11020 and 11021 for the domain,
		/// 1020 and 1021 for the login.
		/// </summary>
		public string UpdateDomainLoginInternal(string domain, string oldLogin, string newLogin)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEDOMAINLOGIN");

			OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
			OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_OLDLOGIN", 255, oldLogin);
			OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_NEWLOGIN", 255, newLogin);
			OracleParameter pErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

			try
			{
				cmd.ExecuteNonQuery();
				int result = ((OracleDecimal)pErrorCode.Value).ToInt32();
				if (result == 0)
				{
					return newLogin;
				}

				if (result == 11020)
				{
					throw new DomainNotFoundException(domain);
				}
				else if (result == 11021)
				{
					throw new AmbiguousDomainFoundException(domain);
				}
				else if (result == 1020)
				{
					// The exception reports oldLogin, since that is the name that was looked up.
					throw new DomainLoginNotFoundException(domain, oldLogin);
				}
				else if (result == 1021)
				{
					throw new AmbiguousDomainLoginFoundException(domain);
				}
				else
				{
					throw new UpdateDomainLoginException(string.Format("Update domain login failed. Error '{0}'", result), result);
				}
			}
			catch (OracleException ex)
			{
				throw;
			}
		}

		#endregion // Logins

		#region Utils

		/// <summary>
		/// Constructs a domain from a data reader
		/// </summary>
		protected DomainInfo CreateDomainFromReader(DbDataReader reader)
		{
			// Columns are read by name, so any cursor passed in must expose CODE, CREATEDBY,
			// CREATEDDATE, MODIFIEDBY, MODIFIEDDATE, NAME and PROFILE.
			ValidationHelper.ValidateNotNullObject(reader, "reader");
			DomainInfo domain = new DomainInfo();
			domain.Code = ConvertHelper.SafeObjectToString(reader["CODE"]);
            domain.CreatedBy = ConvertHelper.SafeObjectToString(reader["CREATEDBY"]);
            domain.CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CREATEDDATE"]);
            domain.ModifiedBy = ConvertHelper.SafeObjectToString(reader["MODIFIEDBY"]);
            domain.ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["MODIFIEDDATE"]);
            domain.Name = ConvertHelper.SafeObjectToString(reader["NAME"]);
            domain.Profile = ConvertHelper.SafeObjectToString(reader["PROFILE"]);
			return domain;
		}

		/// <summary>
		/// Constructs a login from a data reader
		/// </summary>
		protected LoginInfo CreateLoginFromReader(DbDataReader reader)
		{
			ValidationHelper.ValidateNotNullObject(reader, "reader");
			LoginInfo login = new LoginInfo();
			login.Login = ConvertHelper.SafeObjectToString(reader["LOGIN"]);
			// A C# enum cast does not check its range, so a LOGINTYPE of 7 yields (LoginType)7
			// even when no member has that value.
			login.LoginType = (LoginType)ConvertHelper.SafeObjectToInt(reader["LOGINTYPE"]);
			return login;
		}

		public override DbCommand CreateCommand()
		{
			// ODP.NET binds parameters by position by default; BindByName makes the procedures
			// match parameters by name, so the order in which they are added does not matter.
			return new OracleCommand()
			       	{
						BindByName = true
					};
		}

		protected override void HandleException(Exception exception)
		{
			// These two exceptions skip the base handling, but the public methods still rethrow
			// them after this returns.
			if (exception is DomainNotFoundException || exception is DomainNotFoundForLoginException)
			{
				return;
			}
			
			base.HandleException(exception);
		}
		#endregion // Utils

		#endregion // Internal
	}
}
