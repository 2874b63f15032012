/*
 * Authenticates and manages logins in an Oracle database through stored procedures. Each public
 * method validates its arguments, opens the connection, delegates to a protected virtual Internal
 * method and closes the connection in finally; an exception goes to the base class HandleException
 * and is then rethrown. Each Internal method builds a stored procedure command, sends hashes from
 * HashPassword in place of passwords, runs the procedure and maps its integer return code: 0 is
 * success, and other codes become false or specific exceptions. An OracleException is wrapped in a
 * DbAdapterException named after the operation.
 */
namespace TELRARA.Security.Adapters.Oracle.Authentication
{
    using System;
    using System.Data;
    using System.Data.Common;

    using global::Oracle.DataAccess.Client;
    using global::Oracle.DataAccess.Types;

    using TELRARA.Framework.Security;
    using TELRARA.Framework.Util;
    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;

    using TELRARA.Security.Exceptions;
    using TELRARA.Security.Common.Adapters.Interfaces;
    using TELRARA.Security.Common.Domain;
    using TELRARA.Security.Common.Exceptions.User;

    /// <summary>
    /// Authentication adapter over the user table of the principal database: the password of a login is
    /// kept as its hash (<see cref="CryptHelper.Md5"/>) beside the login, its login type and its status.
    /// </summary>
    internal class OracleDbAdapter : BaseDatabaseAdapter, IAuthenticationAdapter
    {
        public OracleDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context)
            : base(configuration, context)
        {
        }

        public override DbProviderFactory CreateProviderFactory()
        {
            return new OracleClientFactory();
        }

        public override DbCommand CreateCommand()
        {
            // BindByName makes Oracle match parameters by name, so the order in which the Internal
            // methods add parameters need not follow the procedures' parameter order; ODP.NET
            // binds by position otherwise.
            return new OracleCommand() { BindByName = true };
        }

        #region IAuthenticationAdapter Members

        public bool IsAuthenticated(string domain, string username, string password, LoginType loginType, out AuthToken token)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(username, "username");

            token = null;
            // A null or empty password is refused before any database call and leaves token null,
            // whereas a missing domain or username throws.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            try
            {
                this.OpenConnection();

                // When the procedure reports no match, the method returns false and token stays
                // null.
                if (!IsAuthenticatedInternal(domain, username, password, loginType))
                {
                    return false;
                }

                // The token holds no data; only its presence marks success.
                token = new AuthToken();
                return true;
            }
            catch (Exception exception)
            {
                // Exceptions thrown by the Internal method that are not OracleException, such as
                // AmbiguousUserFoundException, also reach here; once HandleException returns,
                // throw; rethrows the original exception with its stack trace.
                HandleException(exception);
                throw;
            }
            finally
            {
                // Runs on every path, including the early return of false and any exception, so
                // the connection opened above is closed each time.
                this.CloseConnection(false);
            }
        }

        public bool CreateUser(string domain, string username, string password, string email, string passwordQuestion, string passwordAnswer, LoginType loginType, Status status)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(username, "username");
            // The password is required here, whereas IsAuthenticated answers false for an empty
            // one.
            ValidationHelper.ValidateNotNullString(password, "password");

            try
            {
                this.OpenConnection();

                // Gives false when the login already exists (return code 1004) instead of
                // throwing.
                return CreateUserInternal(domain, username, password, email, loginType, status);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        public bool ChangePassword(string domain, string username, string oldPassword, string newPassword, LoginType loginType, bool ignoreOldPassword)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(username, "username");
            // oldPassword is not validated and may be empty, for example together with
            // ignoreOldPassword.
            ValidationHelper.ValidateNotNullString(newPassword, "newPassword");

            try
            {
                this.OpenConnection();

                return ChangePasswordInternal(domain, username, oldPassword, newPassword, loginType, ignoreOldPassword);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        public void UpdateUser(string domain, AuthUserInfo authUser)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(authUser, "authUser");
            // Both halves of authUser are needed: AuthInfo.Username picks the row as it is now,
            // and UserInfo supplies the new login and status.
            ValidationHelper.ValidateNotNullObject(authUser.AuthInfo, "AuthInfo");
            ValidationHelper.ValidateNotNullObject(authUser.UserInfo, "UserInfo");
            ValidationHelper.ValidateNotNullString(authUser.AuthInfo.Username, "Username");

            try
            {
                this.OpenConnection();

                UpdateUserInternal(domain, authUser);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        public bool DeleteUser(string domain, string login, LoginType type)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");

            try
            {
                this.OpenConnection();

                // Gives false when no matching login exists (return code 1020).
                return DeleteUserInternal(domain, login, type);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        #endregion

        #region Internal methods

        protected virtual bool IsAuthenticatedInternal(string domain, string username, string password, LoginType loginType)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_ISAUTHENTICATED");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, username);
            // Only the hash leaves this method, never the password itself.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_PasswordHash", 255, HashPassword(password));
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LoginType", (int)loginType);
            // Output flag the procedure sets; it is read only when the return code is 0.
            OracleParameter isAuthenticated = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_IsAuthenticated", OracleDbType.Int32, 0, null, ParameterDirection.Output);
            // The ReturnValue direction receives the procedure's return value as the error code,
            // and ODP.NET hands it back as OracleDecimal, hence the cast below.
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // Example: return code 0 with v_IsAuthenticated 1 gives true, while return code 0
                // with v_IsAuthenticated 0 gives false.
                if (result == 0) return ((OracleDecimal)isAuthenticated.Value).ToInt32() == 1;

                // 1020 is treated as a failed login rather than an error; UpdateUserInternal maps
                // the same code to UserNotFoundForLoginException.
                if (result == 1020) return false;
                // 1021 is reported as an ambiguous match for the login; any other code, say 7,
                // becomes PrincipalDbAdapterException(7).
                if (result == 1021) throw new AmbiguousUserFoundException(domain, username);

                throw new PrincipalDbAdapterException(result);
            }
            catch (OracleException ex)
            {
                // Only driver errors are wrapped; the exceptions thrown above are not
                // OracleException and pass through unchanged.
                throw new Framework.Service.Exceptions.DbAdapterException("IsAuthenticated", ex);
            }
        }

        protected virtual bool CreateUserInternal(string domain, string username, string password, string email, LoginType loginType, Status status)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEAUTHUSER");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, username);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_PasswordHash", 255, HashPassword(password));
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Email", 255, email);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LoginType", (int)loginType);
            // Only Status.Disabled maps to 0; every other status is stored as 1.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Status", status == Status.Disabled ? 0 : 1);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                if (result == 0) return true;

                // the login already exists
                if (result == 1004) return false;

                // Any code other than 0 or 1004 throws and carries the code.
                throw new CreateUserException("Create user failed", result);
            }
            catch (OracleException ex)
            {
                throw new Framework.Service.Exceptions.DbAdapterException("CreateUser", ex);
            }
        }

        protected virtual bool ChangePasswordInternal(string domain, string username, string oldPassword, string newPassword, LoginType loginType, bool ignoreOldPassword)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CHANGEPASSWORD");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, username);
            // A null or empty oldPassword is sent as null rather than as a hash;
            // v_IgnoreOldPassword carries the bool as 1 or 0.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_OldPasswordHash", 255, string.IsNullOrEmpty(oldPassword) ? null : HashPassword(oldPassword));
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_NewPasswordHash", 255, HashPassword(newPassword));
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LoginType", (int)loginType);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_IgnoreOldPassword", ignoreOldPassword ? 1 : 0);
            OracleParameter isChanged = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_IsChanged", OracleDbType.Int32, 0, null, ParameterDirection.Output);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // With return code 0, v_IsChanged decides the result: 1 gives true and any other
                // value gives false.
                if (result == 0) return ((OracleDecimal)isChanged.Value).ToInt32() == 1;

                // As in IsAuthenticatedInternal, 1020 gives false and 1021 throws; other codes
                // become UpdateUserException with the code.
                if (result == 1020) return false;
                if (result == 1021) throw new AmbiguousUserFoundException(domain, username);

                throw new UpdateUserException("Change password failed", result);
            }
            catch (OracleException ex)
            {
                throw new Framework.Service.Exceptions.DbAdapterException("ChangePassword", ex);
            }
        }

        protected virtual void UpdateUserInternal(string domain, AuthUserInfo authUser)
        {
            // AuthInfo.Username identifies the row as it is now, and UserInfo.Login is the login
            // to store.
            string login = authUser.AuthInfo.Username;
            string newLogin = authUser.UserInfo.Login;

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEAUTHUSER");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, login);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_NewLogin", 255, newLogin);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LoginType", (int)authUser.AuthInfo.LoginType);
            // Same status mapping as CreateUserInternal: Disabled is 0 and anything else is 1.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Status", authUser.UserInfo.Status == Status.Disabled ? 0 : 1);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // Unlike the other operations, every nonzero code throws here: 1020 as user not
                // found, 1021 as ambiguous, 1004 as the new login already taken, and others as
                // UpdateUserException.
                if (result == 0) return;

                if (result == 1020) throw new UserNotFoundForLoginException(domain, login);
                if (result == 1021) throw new AmbiguousUserFoundException(domain, login);
                if (result == 1004) throw new UserAlreadyExistsException(domain, newLogin);

                throw new UpdateUserException("Update user failed", result);
            }
            catch (OracleException ex)
            {
                throw new Framework.Service.Exceptions.DbAdapterException("UpdateUser", ex);
            }
        }

        protected virtual bool DeleteUserInternal(string domain, string login, LoginType type)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEAUTHUSER");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, login);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LoginType", (int)type);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // 0 means deleted; 1020 gives false, 1021 throws, and other codes become
                // DeleteUserException with the code.
                if (result == 0) return true;

                if (result == 1020) return false;
                if (result == 1021) throw new AmbiguousUserFoundException(domain, login);

                throw new DeleteUserException("Delete user failed", result);
            }
            catch (OracleException ex)
            {
                throw new Framework.Service.Exceptions.DbAdapterException("DeleteUser", ex);
            }
        }

        /// <summary>
        /// The hash a password is kept as.
        /// </summary>
        protected virtual string HashPassword(string password)
        {
            // Every Internal method hashes through this virtual method, so an override changes the
            // values sent as v_PasswordHash, v_OldPasswordHash and v_NewPasswordHash alike.
            return CryptHelper.Md5(password);
        }

        #endregion
    }
}
