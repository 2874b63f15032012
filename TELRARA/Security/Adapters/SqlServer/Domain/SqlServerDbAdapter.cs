/*
 * Serves domain and domain-login records from SQL Server by calling stored procedures, and turns
 * their integer return codes into domain exceptions. Each public method checks its arguments,
 * opens the base-class connection, calls the matching Internal method, passes any failure to
 * HandleException, rethrows it, and closes the connection in a finally block. Each Internal method
 * builds a stored-procedure command with input parameters plus a ReturnValue parameter, runs it,
 * and reads the return code: 0 means success, and listed codes become specific exceptions. The
 * Internal methods do not open a connection themselves, so a direct caller must open one first.
 * Result rows become objects through CreateDomainFromReader and CreateLoginFromReader.
 */
using System;
using System.Collections.Generic;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Util;
using TELRARA.Security.Common;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.Domain;
using TELRARA.Security.Common.Exceptions.DomainLogin;
using TELRARA.Security.Exceptions;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;

namespace TELRARA.Security.Adapters.SqlServer.Domain
{
    /// <summary>
    /// One instance uses the single connection managed by BaseDatabaseAdapter; each public call
    /// opens it, runs one stored procedure and closes it again.
    /// </summary>
    public class SqlServerDbAdapter : BaseDatabaseAdapter, IDomainAdapter
    {
        #region Constructors

        /// <summary>
        /// The configuration, holding the connection string, is handed unchanged to the base class.
        /// </summary>
        public SqlServerDbAdapter(DbAdapterConfiguration configuration)
            : base(configuration)
        {

        }

        #endregion

        #region BaseDatabaseAdapter Members

        public override DbProviderFactory CreateProviderFactory()
        {
            // Returns SqlClient's shared factory singleton rather than creating a factory, so the
            // base class's provider hook points at SQL Server.
            return SqlClientFactory.Instance;
        }

        #endregion

        /// <summary>
        /// Looks up one domain by its code; a missing domain ends in DomainNotFoundException rather
        /// than a null result (see GetDomainInternal).
        /// </summary>
        public DomainInfo GetDomain(string domain)
        {
            // Sits before the try, so a rejected argument skips HandleException and never opens a
            // connection.
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                // GetDomainInternal relies on the connection opened here, as do the other Internal
                // methods called by the public wrappers.
                OpenConnection();

                return GetDomainInternal(domain);
            }
            catch (Exception exception)
            {
                // Lets the overridden handler see the failure first; the bare throw that follows
                // rethrows the original exception with its stack trace, unless the handler throws
                // its own.
                HandleException(exception);
                throw;
            }
            finally
            {
                // Runs on return and on exception alike, so CloseConnection follows every
                // OpenConnection made by this method.
                CloseConnection();
            }
        }

        /// <summary>
        /// Lists all domains; the list is fully read into an array before the finally block closes
        /// the connection.
        /// </summary>
        public IEnumerable<DomainInfo> GetDomains()
        {
            try
            {
                OpenConnection();

                return GetDomainsInternal();
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Creates the Domain
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string CreateDomain(DomainInfo info)
        {
            // Only the object is checked here; its fields go to the procedure as they are.
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                // On success the result is the caller's own info.Code, not a value read back from
                // the database.
                return CreateDomainInternal(info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// The domain argument selects the row to change, while info supplies the new field values.
        /// </summary>
        public void UpdateDomain(string domain, DomainInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();

                // The code argument, not info.Code, is what the procedure receives as @V_CODE.
                UpdateDomainInternal(domain, info);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        public void DeleteDomain(string domain)
        {
            // Checked before the try, like the other wrappers, so the connection is untouched when
            // the argument is rejected.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            try
            {
                OpenConnection();

                // Return codes 1020 and 1021 surface from here as DomainNotFoundException and
                // AmbiguousDomainFoundException.
                DeleteDomainInternal(domain);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        public void PurgeDomain(string domain)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates the domain login.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="login"></param>
        /// <param name="loginType"></param>
        /// <returns></returns>
        public string CreateDomainLogin(string domain, string login, LoginType loginType)
        {
            // Both strings are checked before any connection work starts.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");
            try
            {
                OpenConnection();
                // Returns the login string unchanged when the procedure reports 0.
                return CreateDomainLoginInternal(domain, login, loginType);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Creates the domain login internal.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="login">The login.</param>
        /// <param name="loginType">Type of the login.</param>
        /// <returns></returns>
        public string CreateDomainLoginInternal(string domain, string login, LoginType loginType)
        {
            // Each call builds a new command; parameter names must match the stored procedure's
            // declared parameters.
            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEDOMAINLOGIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_LOGIN", 255, login);
            // The enum goes over as its underlying integer, the same number CreateLoginFromReader
            // later casts back from the LOGINTYPE column.
            SqlServerDatabaseAdapterHelper.AddIntParam(command, "@V_LOGINTYPE", (int)loginType);
            // A ReturnValue parameter receives the procedure's RETURN status; its Value is only
            // meaningful after the command has executed.
            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);

            try
            {
                command.ExecuteNonQuery();

                // Codes are tested in order: 1020 gives DomainNotFoundException, 1021
                // AmbiguousDomainFoundException, 1004 DomainLoginAlreadyExistsException; any other
                // non-zero code, e.g. 5, ends in CreateDomainLoginException carrying 5.
                int errorCode = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (errorCode == 0)
                {
                    return login;
                }
                else if (errorCode == 1020)
                {
                    // In this procedure 1020 and 1021 concern the domain, whereas the update,
                    // delete and purge login procedures use 11020 and 11021 for the domain and
                    // 1020 and 1021 for the login.
                    throw new DomainNotFoundException(domain);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousDomainFoundException(domain);
                }
                else if (errorCode == 1004)
                {
                    throw new DomainLoginAlreadyExistsException(domain, login);
                }
                throw new CreateDomainLoginException("Create domain login failed", errorCode);
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the domain login.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="oldLogin">The old login.</param>
        /// <param name="newLogin">The new login.</param>
        /// <returns></returns>
        public string UpdateDomainLogin(string domain, string oldLogin, string newLogin)
        {
            ValidationHelper.ValidateNotNullString(oldLogin, "oldLogin");
            ValidationHelper.ValidateNotNullString(newLogin, "newLogin");
            try
            {
                OpenConnection();
                // Returns newLogin when the procedure reports success.
                return UpdateDomainLoginInternal(domain, oldLogin, newLogin);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        public void DeleteDomainLogin(string domain, string login)
        {
            // Both strings are checked before the connection is opened.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");
            try
            {
                OpenConnection();

                // The procedure's return code is mapped to exceptions inside
                // DeleteDomainLoginInternal.
                DeleteDomainLoginInternal(domain, login);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Deletes the domain login internal.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="login">The login.</param>
        public void DeleteDomainLoginInternal(string domain, string login)
        {
            // Takes the same two inputs as TELRARA_PURGEDOMAINLOGIN and maps the same return
            // codes; only the procedure name and the final exception type differ.
            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEDOMAINLOGIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_LOGIN", 255, login);
            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);
            try
            {
                command.ExecuteNonQuery();

                // 11020 and 11021 are checked first and raise domain exceptions; 1020 and 1021
                // raise login exceptions, with the not-found case naming both domain and login.
                int ret = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (ret == 0)
                {
                    return;
                }
                else if (ret == 11020)
                {
                    throw new DomainNotFoundException(domain);
                }
                else if (ret == 11021)
                {
                    throw new AmbiguousDomainFoundException(domain);
                }
                else if (ret == 1020)
                {
                    throw new DomainLoginNotFoundException(domain, login);
                }
                else if (ret == 1021)
                {
                    throw new AmbiguousDomainLoginFoundException(domain);
                }
                // Example: a return of 7 throws DeleteDomainLoginException with the message
                // "Delete domain login failed. Error '7'" and the code 7.
                throw new DeleteDomainLoginException(string.Format("Delete domain login failed. Error '{0}'", ret), ret);
            }
            catch (SqlException)
            {
                throw;
            }
        }

        public void PurgeDomainLogin(string domain, string login)
        {
            // Both strings are checked before the connection is opened.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");
            try
            {
                OpenConnection();

                // Runs TELRARA_PURGEDOMAINLOGIN, a separate procedure from the one
                // DeleteDomainLogin uses.
                PurgeDomainLoginInternal(domain, login);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Purges the domain login internal.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="login">The login.</param>
        public void PurgeDomainLoginInternal(string domain, string login)
        {
            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEDOMAINLOGIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_LOGIN", 255, login);
            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);
            try
            {
                command.ExecuteNonQuery();

                // Same mapping as DeleteDomainLoginInternal: 11020/11021 for the domain, 1020/1021
                // for the login.
                int ret = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (ret == 0)
                {
                    return;
                }
                else if (ret == 11020)
                {
                    throw new DomainNotFoundException(domain);
                }
                else if (ret == 11021)
                {
                    throw new AmbiguousDomainFoundException(domain);
                }
                else if (ret == 1020)
                {
                    throw new DomainLoginNotFoundException(domain, login);
                }
                else if (ret == 1021)
                {
                    throw new AmbiguousDomainLoginFoundException(domain);
                }
                // Example: a return of 42 throws PurgeDomainLoginException with "Purge domain
                // login failed. Error '42'" and the code 42.
                throw new PurgeDomainLoginException(string.Format("Purge domain login failed. Error '{0}'", ret), ret);
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the lookup; this version can return null when the
        /// procedure returns 0 without a row.
        /// </summary>
        public virtual DomainInfo GetDomainByLogin(string login)
        {
            ValidationHelper.ValidateNotNullString(login, "login");
            try
            {
                OpenConnection();
                return GetDomainByLoginInternal(login);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Unlike GetDomainByLogin, this throws DomainLoginNotFoundForLoginException when the
        /// procedure returns 0 without a row.
        /// </summary>
        public LoginType GetLoginTypeByLogin(string login)
        {
            ValidationHelper.ValidateNotNullString(login, "login");
            try
            {
                OpenConnection();
                return GetLoginTypeByLoginInternal(login);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Gets the domain internal.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <returns></returns>
        protected DomainInfo GetDomainInternal(string domain)
        {
            // Checked again because a subclass can call this protected method directly without
            // going through GetDomain.
            ValidationHelper.ValidateNotNullString(domain, "domain");

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETDOMAIN");
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DomainId", 255, domain);
            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);

            try
            {
                DbDataReader reader = cmd.ExecuteReader();
                DomainInfo result = null;
                if (reader != null)
                {
                    // Only the first row is mapped; further rows are discarded when the reader
                    // closes.
                    if (reader.Read())
                    {
                        result = CreateDomainFromReader(reader);
                    }
                    // With SqlClient a ReturnValue parameter is filled only after the reader is
                    // closed, so this Close must come before returnParam.Value is read.
                    reader.Close();
                }
                int errorResult = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (errorResult == 0)
                {
                    // A return of 0 with no row still counts as not found, so this method never
                    // returns null.
                    if (result == null)
                    {
                        throw new DomainNotFoundException(domain);
                    }
                    return result;
                }
                else if (errorResult == 1020)
                {
                    throw new DomainNotFoundException(domain);
                }
                else if (errorResult == 1021)
                {
                    throw new AmbiguousDomainFoundException(domain);
                }
                throw new DomainDbAdapterException(errorResult);
            }
            catch (SqlException ex)
            {
                // SQL errors are wrapped in DbAdapterException; the domain exceptions thrown above
                // are not SqlExceptions and pass through unwrapped.
                throw new DbAdapterException("GetDomain", ex);
            }
        }

        protected IEnumerable<DomainInfo> GetDomainsInternal()
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETDOMAINS");
            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);

            try
            {
                // Created before execution, so a procedure returning no rows yields an empty
                // array, not null.
                List<DomainInfo> result = new List<DomainInfo>();
                DbDataReader reader = cmd.ExecuteReader();
                // HasRows is read through SqlDataReader, which is the reader type a SqlCommand
                // produces.
                if (reader != null && (reader as SqlDataReader).HasRows)
                {
                    while (reader.Read())
                    {
                        result.Add(CreateDomainFromReader(reader));
                    }
                }
                // ToArray copies the rows, so the returned sequence does not depend on the reader
                // or on the connection that the wrapper closes.
                return result.ToArray();
            }
            catch (SqlException ex)
            {
                throw new DbAdapterException("GetDomain", ex);
            }
        }

        /// <summary>
        /// Shares the lookup with GetLoginTypeByLoginInternal and drops the login part of the
        /// result.
        /// </summary>
        protected DomainInfo GetDomainByLoginInternal(string login)
        {
            DomainInfo domainInfo;
            LoginInfo loginInfo;
            GetDomainLoginByLoginInternal(login, out domainInfo, out loginInfo);
            return domainInfo;
        }

        protected LoginType GetLoginTypeByLoginInternal(string login)
        {
            DomainInfo domainInfo;
            LoginInfo loginInfo;
            GetDomainLoginByLoginInternal(login, out domainInfo, out loginInfo);
            // Null here means the procedure returned 0 without producing a row.
            if (loginInfo == null)
            {
                throw new DomainLoginNotFoundForLoginException(login);
            }
            return loginInfo.LoginType;
        }

        /// <summary>
        /// Both outputs start as null and are filled together from the same first row, so they are
        /// either both null or both set; that row must carry the domain columns as well as LOGIN
        /// and LOGINTYPE.
        /// </summary>
        protected void GetDomainLoginByLoginInternal(string login, out DomainInfo domainInfo, out LoginInfo loginInfo)
        {
            domainInfo = null;
            loginInfo = null;

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETDOMAINBYLOGIN");
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LoginId", 255, login);
            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);

            try
            {
                DbDataReader reader = cmd.ExecuteReader();
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        domainInfo = CreateDomainFromReader(reader);
                        loginInfo = CreateLoginFromReader(reader);
                    }
                    // Closed before the return code is read, for the same reason as in
                    // GetDomainInternal.
                    reader.Close();
                }
                int errorResult = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (errorResult == 0)
                {
                    return;
                }
                else if (errorResult == 1020)
                {
                    // Here 1020 and 1021 concern the login lookup and use the ForLogin exceptions,
                    // which are keyed by the login alone.
                    throw new DomainLoginNotFoundForLoginException(login);
                }
                else if (errorResult == 1021)
                {
                    throw new AmbiguousDomainLoginFoundForLoginException(login);
                }
                // Any other non-zero code is passed on as-is in DomainDbAdapterException.
                throw new DomainDbAdapterException(errorResult);
            }
            catch (SqlException ex)
            {
                throw new DbAdapterException("GetDomainByLogin", ex);
            }
        }

        /// <summary>
        /// Creates the domain internal.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns></returns>
        public string CreateDomainInternal(DomainInfo info)
        {
            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEDOMAIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_CODE", 255, info.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@v_Name", 255, info.Name);
            // Both audit dates and names come from the caller's object; this method fills in none
            // of them.
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(command, "@v_CreatedDate", info.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@v_CreatedBy", 255, info.CreatedBy);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(command, "@v_ModifiedDate", info.ModifiedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@v_ModifiedBy", 255, info.ModifiedBy);
            // Profile goes through the large-text helper instead of a 255-size string parameter.
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(command, "@v_Profile", info.Profile);

            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);
            try
            {
                command.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(returnParam.Value);

                if (errorCode == 0)
                {
                    // Success returns the same code that was sent as @V_CODE.
                    return info.Code;
                }
                int ret = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (ret == 0)
                {
                    return info.Code;
                }
                else if (ret == 1004)
                {
                    // Example: 1004 throws DomainAlreadyExistsException for the requested code; a
                    // return of 3 throws CreateDomainException("Create domain failed", 3).
                    throw new DomainAlreadyExistsException(info.Code);
                }
                throw new CreateDomainException("Create domain failed", ret);
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the domain internal.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="domain">The domain.</param>
        public void UpdateDomainInternal(string code, DomainInfo domain)
        {
            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEDOMAIN");

            // The code argument identifies the row; domain.Code is not sent, so the object's own
            // Code plays no part in this update.
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_CODE", 255, code);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@v_Name", 255, domain.Name);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(command, "@v_CreatedDate", domain.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@v_CreatedBy", 255, domain.CreatedBy);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(command, "@v_ModifiedDate", domain.ModifiedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@v_ModifiedBy", 255, domain.ModifiedBy);
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(command, "@v_Profile", domain.Profile);

            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);
            try
            {
                command.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new DomainNotFoundException(code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousDomainFoundException(code);
                }
                // Example: a return of 9 throws UpdateDomainException with "Update domain failed.
                // Error '9'" and the code 9.
                throw new UpdateDomainException(string.Format("Update domain failed. Error '{0}'", errorCode), errorCode);
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the domain internal.
        /// </summary>
        /// <param name="code">The code.</param>
        public void DeleteDomainInternal(string code)
        {
            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEDOMAIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_CODE", 255, code);

            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);
            try
            {
                command.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new DomainNotFoundException(code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousDomainFoundException(code);
                }
                // Example: deleting "ACME" with a return of 9 gives "Delete domain failed.
                // Domain:'ACME' Error '9'".
                throw new DeleteDomainException(string.Format("Delete domain failed. Domain:'{0}' Error '{1}'", code, errorCode), errorCode);
            }
            catch (SqlException ex)
            {
                // Unlike the create and update paths, which rethrow SqlException as it is, delete
                // wraps it in DbAdapterException with the domain code in the message.
                throw new DbAdapterException(string.Format("Delete domain failed. Domain:'{0}'", code), ex);
            }
        }

        /// <summary>
        /// Updates the domain login internal.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="oldLogin">The old login.</param>
        /// <param name="newLogin">The new login.</param>
        /// <returns></returns>
        public string UpdateDomainLoginInternal(string domain, string oldLogin, string newLogin)
        {

            DbCommand command = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEDOMAINLOGIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_DOMAIN", 255, domain);
            // Both the old and the new login are sent, so the procedure can locate the row by the
            // old value.
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_OLDLOGIN", 255, oldLogin);
            SqlServerDatabaseAdapterHelper.AddStringParam(command, "@V_NEWLOGIN", 255, newLogin);

            SqlParameter returnParam = SqlServerDatabaseAdapterHelper.AddDbParam(command, "@v_ErrorCode", SqlDbType.BigInt, 0, null, ParameterDirection.ReturnValue);
            try
            {
                command.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(returnParam.Value);
                if (errorCode == 0)
                {
                    // Returns the new login as the caller's handle for the renamed entry.
                    return newLogin;
                }
                else if (errorCode == 11020)
                {
                    throw new DomainNotFoundException(domain);
                }
                else if (errorCode == 11021)
                {
                    throw new AmbiguousDomainFoundException(domain);
                }
                else if (errorCode == 1020)
                {
                    // Not-found names oldLogin because that is the value the procedure looked up.
                    throw new DomainLoginNotFoundException(domain, oldLogin);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousDomainLoginFoundException(domain);
                }
                throw new UpdateDomainLoginException(string.Format("Update domain login failed. Error '{0}'", errorCode), errorCode);
            }
            catch (SqlException)
            {
                throw;
            }
        }

        protected DomainInfo CreateDomainFromReader(DbDataReader reader)
        {
            ValidationHelper.ValidateNotNullObject(reader, "reader");
            DomainInfo domainInfo = new DomainInfo();
            // Columns are fetched by name; a result set missing any of them makes the reader's
            // indexer throw instead of leaving a field empty.
            domainInfo.Code = ConvertHelper.SafeObjectToString(reader["CODE"]);
            domainInfo.CreatedBy = ConvertHelper.SafeObjectToString(reader["CREATEDBY"]);
            domainInfo.CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CREATEDDATE"]);
            domainInfo.ModifiedBy = ConvertHelper.SafeObjectToString(reader["MODIFIEDBY"]);
            domainInfo.ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["MODIFIEDDATE"]);
            domainInfo.Name = ConvertHelper.SafeObjectToString(reader["NAME"]);
            domainInfo.Profile = ConvertHelper.SafeObjectToString(reader["PROFILE"]);

            return domainInfo;
        }

        protected LoginInfo CreateLoginFromReader(DbDataReader reader)
        {
            ValidationHelper.ValidateNotNullObject(reader, "reader");
            LoginInfo loginInfo = new LoginInfo();
            loginInfo.Login = ConvertHelper.SafeObjectToString(reader["LOGIN"]);
            // A C# enum cast accepts any int, so the stored number carries over into LoginType as
            // it is.
            loginInfo.LoginType = (LoginType)ConvertHelper.SafeObjectToInt(reader["LOGINTYPE"]);

            return loginInfo;
        }

        // Creates the command for this DB provider
        public override DbCommand CreateCommand()
        {
            // Returns an unconfigured SqlCommand as this provider's command type.
            return new SqlCommand();
        }

        protected override void HandleException(Exception exception)
        {
            // DomainNotFoundException and DomainNotFoundForLoginException skip the base handler
            // and are only rethrown by the calling wrapper; every other exception goes to
            // base.HandleException first.
            if (!(exception is DomainNotFoundException) && !(exception is DomainNotFoundForLoginException))
            {
                base.HandleException(exception);
            }
        }
    }
}
