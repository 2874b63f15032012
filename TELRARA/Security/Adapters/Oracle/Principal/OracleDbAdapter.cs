/*
 * Maps principal management onto Oracle stored procedures: users, groups, roles, memberships,
 * group dependencies, user profiles and preferences, access subjects, pools, and per-user
 * signatures and stamps. Most public members are thin wrappers that open the connection, call a
 * matching Internal method, send any failure through HandleException and close the connection in
 * finally. Because of that, the Internal methods assume an already open connection and can be
 * chained inside one wrapper, as the by-login preference methods do. Each Internal method builds a
 * stored-procedure command, binds inputs plus a v_ErrorCode return value, executes it and turns
 * the integer status into a domain exception. Result rows arrive through a cv_1 ref cursor and are
 * mapped by the Create...FromReader parsers into arrays before the reader is disposed.
 * CreateCommand turns on binding by name, so parameter names must match the procedure's argument
 * names, while the order of the Add calls does not matter.
 */
namespace TELRARA.Security.Adapters.Oracle.Principal
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using TELRARA.Framework.Security;
    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Exceptions;
    using TELRARA.Framework.Util;
    using TELRARA.Security.Common.Adapters.Interfaces;
    using TELRARA.Security.Common.Domain;
    using TELRARA.Security.Common.Exceptions;
    using TELRARA.Security.Common.Exceptions.Group;
    using TELRARA.Security.Common.Exceptions.Role;
    using TELRARA.Security.Common.Exceptions.Session;
    using TELRARA.Security.Common.Exceptions.User;
    using TELRARA.Security.Exceptions;
    using global::Oracle.DataAccess.Client;
    using global::Oracle.DataAccess.Types;
    using Braverex.Localization.Common;

    /// <summary>
    /// Adapter for Oracle DB
    /// </summary>
    internal class OracleDbAdapter : BaseDatabaseAdapter, IPrincipalAdapter
    {
        /// <summary>
        /// Initializes a new instance of the OracleDbAdapter class.
        /// </summary>
        /// <param name="configuration">The database adapter configuration.</param>
        /// <param name="context">The database adapter context.</param>
        public OracleDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context)
            : base(configuration, context)
        {
        }

        #region Overrided

        /// <summary>
        /// Creates a new instance of DbProviderFactory.
        /// </summary>
        /// <returns>Factory to create connections objects.</returns>
        public override DbProviderFactory CreateProviderFactory()
        {
            // Supplies the ODP.NET client factory as the provider for the base adapter. A new
            // factory object is created on each call rather than cached.
            return new OracleClientFactory();
        }

        #endregion


        #region IPrincipalAdapter Members

        /// <summary>
        /// Returns the roles for user.
        /// </summary>
        /// <param name="user">the user code.</param>
        /// <returns>collection of user roles.</returns>
        public IEnumerable<RoleInfo> GetTenantUserRoles(string user)
        {
            // This is the wrapper shape used by nearly every public method below: open the
            // connection, run the Internal method on it, let HandleException process any failure,
            // and close in finally. The Internal call must return a fully built array, because the
            // finally block closes the connection as soon as the return value has been produced.
            try
            {
               OpenConnection();
               // The result is already an array built inside the Internal method, so nothing is
               // read lazily after the connection closes.
               return GetTenantUserRolesInternal(user);
            }
            catch (Exception ex)
            {
                // HandleException receives every exception from the Internal method, including
                // domain exceptions such as PrincipalDbAdapterException, not only provider errors.
                // The override at the end of this class skips the base handling for the two
                // session exception types.
                HandleException(ex);
                // If HandleException returns instead of throwing, this bare throw rethrows the
                // original exception with its stack trace intact. For InvalidSessionException and
                // SessionNotFoundException the override returns without doing anything, so this
                // line is what propagates them.
                throw; //never happend
            }
            finally
            {
                // Runs on both the success and the failure path, after the return value or
                // exception has been produced. The false argument is the same in every wrapper of
                // this class.
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Returns the roles for user.
        /// </summary>
        /// <param name="user">the user code.</param>
        /// <returns>collection of user roles.</returns>
        public IEnumerable<RoleInfo> GetTenantUserRolesInternal(string user)
        {
            // Unlike the domain-scoped queries further down, this procedure receives only the user
            // code and no domain. Strings are bound with a size of 255.
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETALLUSERROLES");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, user);
            // cv_1 is an output REF CURSOR. Its Value only becomes an OracleRefCursor after
            // ExecuteNonQuery, which is why the reader is opened after execution and not before.
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            // The procedure reports its status as its return value. Zero means success; any other
            // value is passed to PrincipalDbAdapterException below.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<RoleInfo> roleInfoList = new List<RoleInfo>();
                // Runs the procedure once. Rows are not fetched here; they are pulled later
                // through the ref cursor on the same open connection.
                cmd.ExecuteNonQuery();

                // ODP.NET hands back provider-specific types for parameters declared with an
                // OracleDbType, so the boxed value is unboxed as OracleDecimal and then converted
                // to int.
                var errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // The reader is consumed entirely inside this using block. Disposing it
                    // releases the cursor, so no row can be read after the block ends.
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows whose first column is DB null are skipped rather than mapped.
                            // For example, three cursor rows with a null first column in one of
                            // them yield two RoleInfo entries.
                            if (!reader.IsDBNull(0))
                            {
                                // Every remaining row goes through CreateRoleFromReader, which
                                // reads its columns by name.
                                roleInfoList.Add(this.CreateRoleFromReader(reader));
                            }
                        }
                    }

                    // ToArray takes a snapshot, so the caller gets a fixed array that no longer
                    // depends on the list or the disposed reader.
                    return roleInfoList.ToArray();
                }

                // Any non-zero status ends here. Unlike the domain-scoped methods, no status value
                // is mapped to a specific not-found exception in this method.
                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (OracleException e)
            {
                // Only OracleException is wrapped, tagged with the operation name. The
                // PrincipalDbAdapterException thrown above is not an OracleException, so it passes
                // through unchanged to the wrapper's HandleException.
                throw new DbAdapterException("GetTenantUserRoles", e);
            }
        }

        /// <summary>
        /// Returns the roles for group.
        /// </summary>
        /// <param name="group">the group code.</param>
        /// <returns>collection of group roles.</returns>
        public IEnumerable<RoleInfo> GetTenantGroupRoles(string group)
        {
            // Same open, delegate, handle and close sequence as GetTenantUserRoles. The group code
            // is passed through without validation.
            try
            {
                OpenConnection();
                return GetTenantGroupRolesInternal(group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

         /// <summary>
        /// Returns the roles for group.
        /// </summary>
        /// <param name="group">the group code.</param>
        /// <returns>collection of group roles.</returns>
        public IEnumerable<RoleInfo> GetTenantGroupRolesInternal(string group)
        {
            // Mirrors GetTenantUserRolesInternal. Only the procedure differs: it is asked for the
            // roles of the group named by V_CODE, with no domain argument.
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETALLGROUPROLES");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group);
            // Output cursor and return-value status are bound in the same way as in the user
            // variant, so the same reading sequence applies.
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<RoleInfo> roleInfoList = new List<RoleInfo>();
                cmd.ExecuteNonQuery();

                // Status is converted with ToInt32 after unboxing the OracleDecimal. A zero value
                // is the only one that leads to reading rows.
                var errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // As in the user variant, rows with a null first column are left out
                            // of the result.
                            if (!reader.IsDBNull(0))
                            {
                                roleInfoList.Add(this.CreateRoleFromReader(reader));
                            }
                        }
                    }

                    // The array is returned while the connection is still open; the wrapper closes
                    // it afterwards.
                    return roleInfoList.ToArray();
                }

                // Non-zero statuses are reported generically, carrying the numeric code, with no
                // group-specific exception.
                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (OracleException e)
            {
                // Provider failures are wrapped under the name GetTenantGroupRoles. Domain
                // exceptions raised in the try block are not caught here.
                throw new DbAdapterException("GetTenantGroupRoles", e);
            }
        }

        /// <summary>
        /// Returns the roles for tenant.
        /// </summary>
        /// <returns>collection of tenant roles.</returns>
        public IEnumerable<RoleInfo> GetTenantRoles()
        {
            // Takes no arguments, so there is nothing to validate before the connection opens.
            try
            {
                OpenConnection();
                return GetTenantRolesInternal();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Returns the roles for tenant.
        /// </summary>
        /// <returns>collection of tenant roles.</returns>
        public IEnumerable<RoleInfo> GetTenantRolesInternal()
        {
            // No input parameters are bound; the procedure receives only the output cursor and the
            // status slot.
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETALLROLES");
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            // The status is bound but this method never reads it. Success is judged only by the
            // absence of an OracleException.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<RoleInfo> roleInfoList = new List<RoleInfo>();
                // Executes the procedure and goes straight on to open the cursor, without any
                // status check.
                cmd.ExecuteNonQuery();

                // If the procedure left the cursor unset, the cast below is where the failure
                // would surface, inside this try block.
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows with a null first column are skipped, which keeps placeholder rows
                        // out of the role list.
                        if (!reader.IsDBNull(0))
                        {
                            roleInfoList.Add(this.CreateRoleFromReader(reader));
                        }
                    }
                }

                // The array is built before the wrapper's finally closes the connection.
                return roleInfoList.ToArray();
            }
            catch (OracleException e)
            {
                // Only provider errors are wrapped. An invalid cast of the cursor value is not an
                // OracleException, so it goes to the wrapper unwrapped.
                throw new DbAdapterException("GetTenantRoles", e);
            }
        }
        /// <summary>
        /// Gets user data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <returns><see cref="UserInfo"/> with user data.</returns>
        public UserInfo GetUser(string domain, string user)
        {
            // No validation of domain or user here; null values are bound as they are by the
            // Internal method.
            try
            {
                OpenConnection();
                return GetUserInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Looks up a single user by domain and code and combines the status code with cursor
        /// contents to decide between returning a user and throwing.
        /// </summary>
        protected UserInfo GetUserInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSER");
            // Domain and code are both sized 255; longer values are handed to the binding helper
            // unchanged.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                // The procedure fills both the cursor and the status in one round trip.
                cmd.ExecuteNonQuery();
                // Here the status goes through OracleDecimal.Value, a decimal, and then
                // ConvertHelper.SafeObjectToInt, instead of the ToInt32 used in most other
                // methods.
                int errorCode = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramErrorCode.Value).Value);

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        // A zero status with an empty cursor is treated in the same way as status
                        // 1020 and raises UserNotFoundException.
                        if (!reader.Read())
                        {
                            throw new UserNotFoundException(domain, code);
                        }

                        // Only the first row is mapped and any further rows are ignored; more than
                        // one match is reported through status 1021 instead.
                        return this.CreateUserFromReader(reader);
                    }
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means no user matched the domain and code.
                    throw new UserNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means more than one user matched, raised as
                    // AmbiguousUserFoundException with the same domain and code.
                    throw new AmbiguousUserFoundException(domain, code);
                }
                else
                {
                    // Any other non-zero status carries its numeric value in
                    // PrincipalDbAdapterException.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are wrapped under the name GetUser. The not-found and
                // ambiguous exceptions above pass through unchanged.
                throw new DbAdapterException("GetUser", e);
            }
        }

        /// <summary>
        /// Gets users list data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>An <see cref="IEnumerable{UserInfo}"/> collection with user data.</returns>
        public IEnumerable<UserInfo> GetUsers(string domain)
        {
            // Lists users of a domain without filters or paging; see the overload with
            // SearchUsersInfo for the paged search.
            try
            {
                OpenConnection();
                return GetUsersInternal(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Returns every user row the procedure yields for the domain, mapped with
        /// CreateUserFromReader.
        /// </summary>
        public IEnumerable<UserInfo> GetUsersInternal(string domain)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            // The status parameter is bound, but the method below does not inspect it.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<UserInfo> usersList = new List<UserInfo>();
                // After execution the cursor is opened directly; a non-zero status does not stop
                // the read here.
                cmd.ExecuteNonQuery();
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows whose first column is null are skipped, so the array can be shorter
                        // than the cursor.
                        if (!reader.IsDBNull(0))
                        {
                            // CreateUserFromReader reads Status, FirstName and LastName only when
                            // those columns exist, so this list procedure may return fewer columns
                            // than the single-user lookup.
                            usersList.Add(this.CreateUserFromReader(reader));
                        }
                    }
                }

                // A domain with no users yields an empty array, not null.
                return usersList.ToArray();
            }
            catch (OracleException e)
            {
                // Provider failures are wrapped under the name GetUsers, the same tag the search
                // overload uses.
                throw new DbAdapterException("GetUsers", e);
            }
        }

        /// <summary>
        /// Gets users list data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="info">The search parameters' container.</param>
        /// <param name="totalCount">Return total count value.</param>
        /// <returns>An <see cref="IEnumerable{UserInfo}"/> collection with user data.</returns>
        public IEnumerable<UserInfo> GetUsers(string domain, SearchUsersInfo info, out int totalCount)
        {
            // totalCount is assigned only by the Internal method. If that method throws, the
            // exception propagates and the caller never sees an out value.
            try
            {
                OpenConnection();
                // The out argument is passed straight through, so the wrapper adds no default when
                // the search fails.
                return GetUsersInternal(domain, info, out totalCount);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Runs the paged, filtered user search. info is dereferenced immediately and is not
        /// validated by the wrapper, so it must be non-null.
        /// </summary>
        public IEnumerable<UserInfo> GetUsersInternal(string domain, SearchUsersInfo info,out int totalCount)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_SEARCHUSERS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            // Each filter string from info is bound by name as it is; empty or null filters are
            // left for the procedure to interpret.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, info.Login);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Status", 255, info.Status);
            // First and Limit are passed through unchanged. No range check happens here, so zero
            // or negative values reach the procedure as given.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_First", info.First);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Limit", info.Limit);
            // Sort direction and sort column travel as free strings; this code does not check them
            // against any list.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Direction", 255, info.Direction);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Order", 255, info.Order);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Group", 255, info.Group);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Role", 255, info.Role);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Email", 255, info.Email);
            // The birth-date bounds come from info through AddDateParam, unchanged.
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_DateOfBirthFrom", info.DateOfBirthFrom);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_DateOfBirthTo", info.DateOfBirthTo);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Phone", 255, info.Phone);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Skype", 255, info.Skype);
            // Country is an integer filter, unlike the text address fields that follow.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Country", info.Country);



            // The address filters are bound as 255-sized strings, the same way as the other text
            // filters.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Street", 255, info.Street);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_City", 255, info.City);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_State", 255, info.State);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Zip", 255, info.Zip);
            
            // The page of users comes back through cv_1, separately from the total count.
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            // v_TotalCount is an output parameter distinct from the cursor. Its value reaches the
            // caller through totalCount, regardless of how many rows the cursor holds.
            OracleParameter paramTotalCount = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_TotalCount", OracleDbType.Int32, 0, null, ParameterDirection.Output);
            // The status is bound here but not inspected in this method.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<UserInfo> usersList = new List<UserInfo>();
                cmd.ExecuteNonQuery();
                // The total is read before the cursor is opened. Because totalCount is an out
                // parameter, it must be assigned on the success path before the method returns.
                totalCount = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramTotalCount.Value).Value);
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // As in the unfiltered list, rows with a null first column are skipped.
                        // They still count in totalCount if the procedure counted them.
                        if (!reader.IsDBNull(0))
                        {
                            usersList.Add(this.CreateUserFromReader(reader));
                        }
                    }
                }

                // The page array is produced while the reader and connection are still open.
                return usersList.ToArray();
            }
            catch (OracleException e)
            {
                // Provider failures share the GetUsers tag with the unfiltered overload.
                throw new DbAdapterException("GetUsers", e);
            }
        }

        /// <summary>
        /// Gets user object by specific login.
        /// </summary>
        /// <param name="domain">The domain for user.</param>
        /// <param name="login">User login for lookup user.</param>
        /// <returns><see cref="UserInfo"/> with user data.</returns>
        public UserInfo GetUserByLogin(string domain, string login)
        {
            // Delegates to GetUserByLoginInternal, which is defined further down and also serves
            // the by-login preference methods.
            try
            {
                OpenConnection();
                return GetUserByLoginInternal(domain, login);
            }
            catch (Exception ex)
            {
               // Not-found-for-login and ambiguous-user exceptions from the lookup arrive here
               // first.
               HandleException(ex);
               throw; //never happend
            }
            finally
            {
               CloseConnection(false);
            }
        }

        /// <summary>
        /// Gets user object by specific email.
        /// </summary>
        /// <param name="domain">The domain for user.</param>
        /// <param name="email">User email for lookup user.</param>
        /// <returns><see cref="UserInfo"/> with user data.</returns>
        public UserInfo GetUserByEmail(string domain, string email)
        {
            // Delegates to GetUserByEmailInternal, which has the same shape as the login lookup
            // but uses the email procedure.
            try
            {
                OpenConnection();
                return GetUserByEmailInternal(domain, email);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Create user.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user"><see cref="UserInfo"/> with user data to be created.</param>
        /// <returns>The key of the created user.</returns>
        public string CreateUser(string domain, UserInfo user)
        {
            // A null user is rejected before any connection is opened. The domain is not validated
            // here.
            ValidationHelper.ValidateNotNullObject(user, "user");
            try
            {
                // The connection opens only after validation, so an invalid argument costs no
                // round trip.
                OpenConnection();
                return CreateUserInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Inserts one user. Every field is taken from the UserInfo as given, including the audit
        /// dates and names, and none is set by this code.
        /// </summary>
        public string CreateUserInternal(string domain, UserInfo user)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEUSER");

            // V_DOMAIN scopes the new user; the same domain string is also sent as v_ENVID further
            // down.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, user.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, user.Name);
            // CreatedDate and ModifiedDate are whatever the caller placed on UserInfo; nothing is
            // stamped here.
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", user.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, user.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", user.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, user.ModifiedBy);
            // Status is sent as 0 only for Status.Disabled and as 1 for any other enum value. For
            // example, an enabled user is sent as 1.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Status", user.Status == Status.Disabled ? 0 : 1);
            // Profile uses the large-text binding rather than the 255-sized string, because
            // profile content can exceed that size.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", user.Profile);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, user.Login);
            // The Source enum is sent as its underlying integer value.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Source", (int) user.Source);

            // IsSystem is sent as 1 or 0, and only on create; UpdateUserInternal does not send it.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_IsSystem", user.IsSystem ? 1 : 0);

            // v_ENVID receives the domain string, so the procedure gets the same value under two
            // names.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ENVID", 255, domain);


            // The status slot is added last. Under binding by name its position among the
            // parameters does not matter.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is read with ToInt32 right after execution; no cursor is involved.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {                        
                    // The returned key is the caller's user.Code. The procedure does not hand back
                    // a generated key.
                    return user.Code;
                }
                else if (errorCode == 1004)
                {
                    //users already exists
                    throw new UserAlreadyExistsException(domain, user.Code);
                }
                else
                {
                    // Any other non-zero status becomes CreateUserException, carrying the numeric
                    // code with a fixed message.
                    throw new CreateUserException("Create user failed", errorCode);
                }
            }
            catch (OracleException)

            {
                // The OracleException is rethrown unchanged, so CreateUser's HandleException sees
                // the raw provider exception rather than a DbAdapterException.
                throw;
            }
            catch (Exception)
            {
                // Rethrows all other exceptions unchanged, including the domain exceptions thrown
                // just above. Behaviour is the same as having no handler.
                throw;
            }
        }

        /// <summary>
        /// Update user data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="code">The user code to update.</param>
        /// <param name="user"><see cref="UserInfo"/> with user data to be updated.</param>
        public void UpdateUser(string domain, string code, UserInfo user)
        {
            // Both the code argument and the UserInfo must be non-null before the connection
            // opens.
            ValidationHelper.ValidateNotNullString(code, "code");
            ValidationHelper.ValidateNotNullObject(user, "user");
            try
            {
                OpenConnection();
                UpdateUserInternal(domain, code, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Updates one user. V_CODE is bound from user.Code, so the row addressed is the one named
        /// inside the UserInfo, while the code argument is used only for the null check in the
        /// wrapper.
        /// </summary>
        public void UpdateUserInternal(string domain, string code, UserInfo user)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSER");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            // The user code bound here also appears in the not-found and ambiguous exceptions
            // below.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, user.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, user.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", user.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, user.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", user.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, user.ModifiedBy);
            // Status mapping is the same as on create: Status.Disabled is sent as 0 and any other
            // value as 1.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Status", user.Status == Status.Disabled ? 0 : 1);
            // The profile again uses the large-text binding. IsSystem and v_ENVID are not part of
            // the update.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", user.Profile);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Login", 255, user.Login);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Source", (int)user.Source);
            
            
            // As on create, the status comes back as the return value.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The outcome depends only on this status, because no rows are returned.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // Status 0 ends the method silently; the caller receives no row count.
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means no user with that code exists in the domain.
                    throw new UserNotFoundException(domain, user.Code);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the code matched more than one user.
                    throw new AmbiguousUserFoundException(domain, user.Code);
                }
                else
                {
                    // The message embeds the status. For example, status 1099 gives "Update user
                    // failed. Error '1099'".
                    throw new UpdateUserException(string.Format("Update user failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions are rethrown as they are, unwrapped, for the wrapper to
                // handle.
                throw;
            }
        }

        /// <summary>
        /// Mark as deleted user.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        public void DeleteUser(string domain, string user)
        {
            // Both domain and user code must be non-null, and this is checked before connecting.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");
            try
            {
                OpenConnection();
                DeleteUserInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Removes a user through the delete procedure. Besides the usual 0, 1020 and 1021, it maps
        /// 1023, which the code treats as "user is in use".
        /// </summary>
        public void DeleteUserInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEUSER");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            // Only the status comes back; no cursor is bound.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status decides the outcome; the branches below turn each known value into
                // its own exception.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the user does not exist in the domain.
                    throw new UserNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means several users matched the code.
                    throw new AmbiguousUserFoundException(domain, code);
                }
                else if (errorCode == 1023)
                {
                    // Status 1023 means the procedure refused because the user is still in use.
                    // The exception carries only the code, not the domain.
                    throw new UserIsInUseException(code);
                }
                else
                {
                    // Unmapped statuses become DeleteUserException, with the code embedded in the
                    // message and carried as a value.
                    throw new DeleteUserException(string.Format("Delete user failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Delete user.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        public void PurgeUser(string domain, string user)
        {
            // Same validation as DeleteUser: both strings must be non-null.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");
            try
            {
                OpenConnection();
                PurgeUserInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Uses the purge procedure with the same status mapping as DeleteUserInternal. The only
        /// difference is the fallback: unmapped codes raise PrincipalDbAdapterException instead of
        /// DeleteUserException.
        /// </summary>
        public void PurgeUserInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEUSER");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the purge completed. The non-zero branches mirror the delete method.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new UserNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserFoundException(domain, code);
                }
                else if (errorCode == 1023)
                {
                    // A user still in use cannot be purged either; 1023 maps to the same
                    // UserIsInUseException.
                    throw new UserIsInUseException(code);
                }
                else
                {
                    // Unmapped codes use the generic adapter exception here, not a delete-specific
                    // one.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions again pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Gets user profile.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <returns><see cref="UserProfileInfo"/> with user profile.</returns>
        public UserProfileInfo GetUserProfile(string domain, string user)
        {
            // No validation; a missing user does not throw here but yields an empty profile, as
            // the Internal method shows.
            try
            {
                OpenConnection();
                return GetUserProfileInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Gets user preference by login.
        /// </summary>
        public UserPreferenceInfo GetUserPreferenceByLogin(string domain, string login)
        {
            // Runs two procedures on one open connection: first the login is resolved to a user,
            // then that user's preferences are fetched.
            try
            {
                OpenConnection();

                // The login must resolve first because the preference procedure is keyed by user
                // code. An unknown login throws UserNotFoundForLoginException, and the second call
                // never runs.
                UserInfo user = this.GetUserByLoginInternal(domain, login);
                // The user code comes from the mapped row, so it is the stored code, not the login
                // text.
                return GetUserPreferenceInternal(domain, user.Code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Reads one user's profile. A missing user is tolerated: an empty profile is returned
        /// instead of an exception.
        /// </summary>
        protected UserProfileInfo GetUserProfileInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERPROFILE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            // Cursor and status are bound as in the other single-row lookups.
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                // Status 1020 does not throw here. A new, empty UserProfileInfo is returned, so
                // callers get default field values for a missing user.
                if ((OracleDecimal)paramErrorCode.Value == 1020)
                {
                    return new UserProfileInfo();
                }
                else if ((OracleDecimal)paramErrorCode.Value == 1021)
                {
                    // Status 1021 is still an error, because an ambiguous user cannot yield one
                    // profile.
                    throw new AmbiguousUserFoundException(domain, code);
                }

                // Any other status, including non-zero values besides 1020 and 1021, falls through
                // to reading the cursor.
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    if (!reader.Read())
                    {
                        // An empty cursor after a passing status raises
                        // UserProfileNotFoundException, distinct from the user-not-found case
                        // above.
                        throw new UserProfileNotFoundException(domain, code);
                    }

                    // Only the first row is mapped, by CreateUserProfileFromReader, which expects
                    // the full set of profile and title columns.
                    return this.CreateUserProfileFromReader(reader);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserProfileInternal.
                throw new DbAdapterException("GetUserProfileInternal", e);
            }
        }

        /// <summary>
        /// Same shape as GetUserProfileInternal, but for the preference subset: locale, language
        /// and timezone.
        /// </summary>
        protected UserPreferenceInfo GetUserPreferenceInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERPREFERENCE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                if ((OracleDecimal)paramErrorCode.Value == 1020)
                {
                    // A missing user (status 1020) gives an empty UserPreferenceInfo rather than
                    // an exception.
                    return new UserPreferenceInfo();
                }
                else if ((OracleDecimal)paramErrorCode.Value == 1021)
                {
                    // Ambiguity still throws, naming the domain and code that were looked up.
                    throw new AmbiguousUserFoundException(domain, code);
                }

                // Other statuses fall through to reading the cursor, as in the profile method.
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    if (!reader.Read())
                    {
                        // An empty cursor raises UserProfileNotFoundException here as well, so
                        // preferences and profile share one not-found type.
                        throw new UserProfileNotFoundException(domain, code);
                    }

                    // The first row is mapped by CreateUserPreferenceFromReader; later rows are
                    // ignored.
                    return this.CreateUserPreferenceFromReader(reader);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserPreferenceInternal.
                throw new DbAdapterException("GetUserPreferenceInternal", e);
            }
        }

        /// <summary>
        /// Update user profile.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code to update profile for.</param>
        /// <param name="info"><see cref="UserProfileInfo"/> with user profile to be updated.</param>
        public void UpdateUserProfile(string domain, string user, UserProfileInfo info)
        {
            // Rejects a null user code and a null info before connecting. The domain is not
            // checked.
            ValidationHelper.ValidateNotNullString(user, "code");
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                UpdateUserProfileInternal(domain, user, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Same guard and wrapper shape as UpdateUserProfile, but only the photo field is sent.
        /// </summary>
        public void UpdateUserPhoto(string domain, string user, UserProfileInfo info)
        {
            ValidationHelper.ValidateNotNullString(user, "code");
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                UpdateUserPhotoInternal(domain, user, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Resolves the login and then updates preferences, both on one connection. Login and info
        /// are validated first.
        /// </summary>
        public void UpdateUserPreferenceByLogin(string domain, string login, UserPreferenceInfo info)
        {
            ValidationHelper.ValidateNotNullString(login, "login");
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                
                // The update needs the stored user code, so the login lookup must come first. If
                // it throws, no preference is written.
                UserInfo user = this.GetUserByLoginInternal(domain, login);
                // The resolved code, not the login, is what the preference procedure receives.
                this.UpdateUserPreferenceInternal(domain, user.Code, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Writes the full editable profile in one call. Every field listed is sent, so a null
        /// field in info is sent as null rather than being left unchanged by this code.
        /// </summary>
        public void UpdateUserProfileInternal(string domain, string code, UserProfileInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSERPROFILE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_FIRSTNAME", 255, info.FirstName);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_LASTNAME", 255, info.LastName);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_EMAIL", 255, info.Email);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_FAX", 255, info.Fax);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_PHONE", 255, info.Phone);
            // The birthday comes from BirthdayText, not the Birthday property. Null or empty text
            // sends a null date.
            DateTime? birthday = null;
            // Non-empty text is converted by SafeStringToDateTime and the result is bound as it
            // is.
            if (!string.IsNullOrEmpty(info.BirthdayText)) birthday = ConvertHelper.SafeStringToDateTime(info.BirthdayText);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_BIRTHDAY", birthday);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_TITLE", 255, info.Title);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_POSITION", 255, info.Position);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_STREET", 255, info.Street);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CITY", 255, info.City);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_STATE", 255, info.State);
            // Country, locale, language and timezone are numeric identifiers bound with
            // AddIntParam.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_COUNTRY", info.Country);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LOCALE", info.Locale);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LANGUAGE", info.Language);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_TIMEZONE", info.Timezone);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_SKYPEID", 255, info.SkypeId);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CUSTOMUSERID", 255, info.CustomUserId);
            // Supervisor travels as a plain 255-sized string, like the contact fields.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_SUPERVISOR", 255, info.Supervisor);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ZIP", 255, info.Zip);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CELLPHONE", 255, info.CellPhone);

            // No cursor; the outcome is read only from this status.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == -1004)
                {
                    // The exception names info.Code, while the procedure received the code
                    // argument.
                    throw new UserNotFoundException(domain, info.Code);
                }
                else
                {
                    // Any other non-zero status raises the generic adapter exception with the
                    // code.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are wrapped under the name UpdateUserProfile.
                throw new DbAdapterException("UpdateUserProfile", e);
            }
        }

        /// <summary>
        /// Sends only the photo field for one user; the other profile fields are untouched by this
        /// call.
        /// </summary>
        public void UpdateUserPhotoInternal(string domain, string code, UserProfileInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSERPHOTO");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            // The photo value goes through the 255-sized string binding, not the large-text
            // binding used for profiles elsewhere.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_PHOTO", 255, info.Photo);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result; zero means the photo was stored.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == -1004)
                {
                    throw new UserNotFoundException(domain, info.Code);
                }
                else
                {
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged UpdateUserProfile here too, so the tag alone does
                // not tell the two operations apart.
                throw new DbAdapterException("UpdateUserProfile", e);
            }
        }

        /// <summary>
        /// Writes the three preference identifiers for the user code resolved by the caller.
        /// </summary>
        public void UpdateUserPreferenceInternal(string domain, string code, UserPreferenceInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSERPREFERENCE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);
            // Locale, language and timezone are numeric identifiers, the same values
            // CreateUserPreferenceFromReader reads back.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LOCALE", info.Locale);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_LANGUAGE", info.Language);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_TIMEZONE", info.Timezone);


            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                // Zero means success. Not-found is again the negative -1004.
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == -1004)
                {
                    // Unlike the profile methods, this exception uses the code argument that was
                    // actually bound.
                    throw new UserNotFoundException(domain, code);
                }
                else
                {
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged UpdateUserPreference.
                throw new DbAdapterException("UpdateUserPreference", e);
            }
        }

        /// <summary>
        /// Gets group data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        /// <returns><see cref="GroupInfo"/> with group data.</returns>
        public GroupInfo GetGroup(string domain, string group)
        {
            // No validation before connecting; a null code reaches the procedure as null.
            try
            {
                OpenConnection();
                return GetGroupInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Single-group lookup with the same status and cursor handling as GetUserInternal.
        /// </summary>
        public GroupInfo GetGroupInternal(string domain, string group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETGROUP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is converted through OracleDecimal.Value and SafeObjectToInt, as in
                // the user lookup.
                int errorCode = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramErrorCode.Value).Value);

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        // A zero status with no row still raises GroupNotFoundException.
                        if (!reader.Read())
                        {
                            throw new GroupNotFoundException(domain, group);
                        }

                        // CreateGroupFromReader maps the first row; extra rows are ignored.
                        return this.CreateGroupFromReader(reader);
                    }
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means no group with that code exists in the domain.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the code matched more than one group.
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else
                {
                    // Any other non-zero code goes to PrincipalDbAdapterException.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetGroup.
                throw new DbAdapterException("GetGroup", e);
            }

        }

        /// <summary>
        /// Gets groups list.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>An <see cref="IEnumerable{GroupInfo}"/> collection with group data.</returns>
        public IEnumerable<GroupInfo> GetGroups(string domain)
        {
            // Lists all groups of a domain; see the SearchGroupsInfo overload for paging.
            try
            {
                OpenConnection();
                return GetGroupsInternal(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// The status is bound, but the method relies only on the cursor and on provider
        /// exceptions.
        /// </summary>
        public IEnumerable<GroupInfo> GetGroupsInternal(string domain)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETGROUPS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<GroupInfo> groupsList = new List<GroupInfo>();
                // After execution the cursor is read without checking the status.
                cmd.ExecuteNonQuery();

                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows whose first column is null are skipped.
                        if (!reader.IsDBNull(0))
                        {
                            groupsList.Add(this.CreateGroupFromReader(reader));
                        }
                    }
                }

                // An empty domain yields an empty array.
                return groupsList.ToArray();
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetGroups, shared with the search overload.
                throw new DbAdapterException("GetGroups", e);
            }
        }

        /// <summary>
        /// Gets groups list.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>An <see cref="IEnumerable{GroupInfo}"/> collection with group data.</returns>
        public IEnumerable<GroupInfo> GetGroups(string domain, SearchGroupsInfo info, out int totalCount)
        {
            // totalCount comes only from the Internal method and is not assigned if it throws.
            try
            {
                OpenConnection();
                return GetGroupsInternal(domain, info,out totalCount);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Paged group search by name and description. info is dereferenced without a null check.
        /// </summary>
        public IEnumerable<GroupInfo> GetGroupsInternal(string domain, SearchGroupsInfo info,out int totalCount)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_SEARCHGROUPS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            // Name and description filters are sent as they are, as 255-sized strings.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Description", 255, info.Description);
            // Paging values pass through unchanged, with no range check here.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_First", info.First);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Limit", info.Limit);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Direction", 255, info.Direction);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Order", 255, info.Order);            
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            // The total match count is a separate output from the page cursor.
            OracleParameter paramTotalCount = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_TotalCount", OracleDbType.Int32, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<GroupInfo> groupsList = new List<GroupInfo>();
                cmd.ExecuteNonQuery();
                // The total is read before the cursor; the status is not inspected.
                totalCount = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramTotalCount.Value).Value);
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Null first-column rows are left out of the page but may still be counted
                        // in totalCount.
                        if (!reader.IsDBNull(0))
                        {
                            groupsList.Add(this.CreateGroupFromReader(reader));
                        }
                    }
                }

                // The page array is built before the connection is closed by the wrapper.
                return groupsList.ToArray();
            }
            catch (OracleException e)
            {
                throw new DbAdapterException("GetGroups", e);
            }
        }

        #region Reader parsers

        /// <summary>
        /// Maps one cursor row to GroupInfo by column name. Every column listed in the initializer
        /// must be present in the cursor, so each procedure whose rows come through here has to
        /// return all of them.
        /// </summary>
        protected GroupInfo CreateGroupFromReader(DbDataReader reader)
        {
            // Source is read as an int and converted with SafeIntToEnum, with a fixed Source value
            // passed as the fallback.
            GroupInfo group = new GroupInfo
            {
                AccessSubjectId = ConvertHelper.SafeObjectToString(reader["AccessSubjectCode"]),
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                CreatedBy = ConvertHelper.SafeObjectToString(reader["CreatedBy"]),
                CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CreatedDate"]),
                ModifiedBy = ConvertHelper.SafeObjectToString(reader["ModifiedBy"]),
                ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["ModifiedDate"]),
                Profile = ConvertHelper.SafeObjectToString(reader["Profile"]),
                Description = ConvertHelper.SafeObjectToString(reader["Description"]),
                Source = ConvertHelper.SafeIntToEnum<Source>(ConvertHelper.SafeObjectToInt(reader["Source"]), Source.Braverex),
                Name = ConvertHelper.SafeObjectToString(reader["Name"]),
            };


            // The text form of each date is filled only when the date is present. "d" is the .NET
            // short-date specifier, so the text follows a culture's short-date pattern rather than
            // a fixed layout.
            if (group.CreatedDate.HasValue) group.CreatedDateText = ConvertHelper.SafeDateTimeToString(group.CreatedDate.Value, "d");
            if (group.ModifiedDate.HasValue) group.ModifiedDateText = ConvertHelper.SafeDateTimeToString(group.ModifiedDate.Value, "d");
            // A null date leaves its text property at the GroupInfo's initial value.
            return group;
        }
        #endregion

        /// <summary>
        /// Create new group.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group"><see cref="GroupInfo"/> with group data.</param>
        /// <returns>The key of the created group.</returns>
        public string CreateGroup(string domain, GroupInfo group)
        {
            // Only a null group object is rejected; domain and code are not checked here.
            ValidationHelper.ValidateNotNullObject(group, "group");
            try
            {
                OpenConnection();
                return CreateGroupInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Inserts one group from the fields of GroupInfo; audit dates and names are taken from the
        /// caller.
        /// </summary>
        public string CreateGroupInternal(string domain, GroupInfo group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEGROUP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, group.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", group.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, group.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", group.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, group.ModifiedBy);
            // Description and Profile both use the large-text binding.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Description", group.Description);
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", group.Profile);
            // Source is sent as its integer value.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Source", (int)group.Source);

            // As for users, v_ENVID receives the domain string.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ENVID", 255, domain);


            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status alone decides the result, since no cursor is bound.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // The returned key is the caller's group.Code.
                    return group.Code;
                }
                else if (errorCode == 1004)
                {
                    //Group already exists
                    throw new GroupAlreadyExistsException(domain, group.Code);
                }
                else
                {
                    // Other codes raise CreateGroupException with a fixed message and the numeric
                    // code.
                    throw new CreateGroupException("Create group failed", errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions are rethrown unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Rethrows everything else unchanged, including the domain exceptions above.
                throw;
            }
        }

        /// <summary>
        /// Update group data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code to update.</param>
        /// <param name="info"><see cref="GroupInfo"/> with group data to be updated.</param>
        public void UpdateGroup(string domain, string group, GroupInfo info)
        {
            // Only the group argument is validated here; info is first dereferenced inside
            // UpdateGroupInternal.
            ValidationHelper.ValidateNotNullObject(group, "group");
            try
            {
                OpenConnection();
                UpdateGroupInternal(domain, group, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }


        /// <summary>
        /// V_CODE is bound from group.Code, so the GroupInfo's own code selects the row, and the
        /// code argument is not sent.
        /// </summary>
        public void UpdateGroupInternal(string domain, string code, GroupInfo group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEGROUP");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, group.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", group.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, group.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", group.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, group.ModifiedBy);
            // Description and Profile use the large-text binding, as on create.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Description", group.Description);
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", group.Profile);
            // Source is sent, but v_ENVID is not part of the group update.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Source", (int)group.Source);
            
            
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result of the update.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the group is unknown; the exception names group.Code.
                    throw new GroupNotFoundException(domain, group.Code);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the code was ambiguous.
                    throw new AmbiguousGroupFoundException(domain, group.Code);
                }
                else
                {
                    // The message embeds the status; for example status 1099 gives "Update group
                    // failed. Error '1099'".
                    throw new UpdateGroupException(string.Format("Update group failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Mark as deleted group.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        public void DeleteGroup(string domain, string group)
        {
            // Domain and group code must both be non-null.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");
            try
            {
                OpenConnection();
                DeleteGroupInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete procedure with the status mapping 0, 1020, 1021 and 1023; unmapped codes become
        /// DeleteGroupException.
        /// </summary>
        public void DeleteGroupInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEGROUP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is read right after execution; there is no cursor.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new GroupNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousGroupFoundException(domain, code);
                }
                else if (errorCode == 1023)
                {
                    // Status 1023 raises GroupIsInUseException, which names only the code.
                    throw new GroupIsInUseException(code);
                }
                else
                {
                    // The message embeds the status for unmapped codes.
                    throw new DeleteGroupException(string.Format("Delete group failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Delete group;
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        public void PurgeGroup(string domain, string group)
        {
            // Same validation as DeleteGroup.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");
            try
            {
                OpenConnection();
                PurgeGroupInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Purge procedure with the same mapping as DeleteGroupInternal, except that the fallback
        /// is PrincipalDbAdapterException.
        /// </summary>
        public void PurgeGroupInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEGROUP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the group was purged.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new GroupNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousGroupFoundException(domain, code);
                }
                else if (errorCode == 1023)
                {
                    // A group still in use cannot be purged and raises the same in-use exception
                    // as delete.
                    throw new GroupIsInUseException(code);
                }
                else
                {
                    // Unmapped codes use the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Gets all group descentants.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        public IEnumerable<GroupInfo> GetGroupDescendants(string domain, string group)
        {
            // Both domain and group must be non-null before connecting.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");
            try
            {
                OpenConnection();
                return GetGroupDescendantsInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Returns the groups the procedure reports as descendants of the given group, mapped with
        /// CreateGroupFromReader. The traversal itself happens in the procedure.
        /// </summary>
        public IEnumerable<GroupInfo> GetGroupDescendantsInternal(string domain, string group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETGROUPDESCENDANTS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<GroupInfo> groupsList = new List<GroupInfo>();
                cmd.ExecuteNonQuery();
                // Unlike the plain group list, this method checks the status before opening the
                // cursor.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                groupsList.Add(this.CreateGroupFromReader(reader));
                            }
                        }
                    }

                    // A group with no descendants yields an empty array, not an exception.
                    return groupsList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the starting group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the starting code matched several groups.
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else
                {
                    // Any other code raises the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetGroupDescendants.
                throw new DbAdapterException("GetGroupDescendants", e);
            }
        }

        /// <summary>
        /// Adds group depedency.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="sourceGroup">The source group code.</param>
        /// <param name="targetGroup">The target group code.</param>
        public void AddGroupDependency(string domain, string sourceGroup, string targetGroup)
        {
            // All three strings must be non-null before the connection opens.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(sourceGroup, "sourceGroup");
            ValidationHelper.ValidateNotNullString(targetGroup, "targetGroup");
            try
            {
                OpenConnection();
                // The Internal method returns the target code, but the wrapper discards it because
                // the interface method is void.
                AddGroupDependencyInternal(domain, sourceGroup, targetGroup);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Links a source group to a target group. Statuses are split by side: 1020 and 1021 refer
        /// to the source, 11020 and 11021 to the target, and 1004 to a link that already exists.
        /// </summary>
        public string AddGroupDependencyInternal(string domain, string sourceGroup, string targetGroup)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_ADDGROUPDEPENDENCY");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            // Source and target codes are bound under their own names; swapping the arguments
            // swaps the direction of the link.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_SourceGroup", 255, sourceGroup);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_TargetGroup", 255, targetGroup);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is the only result of the procedure.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // On success the target code is returned, which is the value the wrapper
                    // discards.
                    return targetGroup;
                }
                else if (errorCode == 1020)
                {
                    // The source group is unknown.
                    throw new GroupNotFoundException(domain, sourceGroup);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousGroupFoundException(domain, sourceGroup);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the target group is unknown.
                    throw new GroupNotFoundException(domain, targetGroup);
                }
                else if (errorCode == 11021)
                {
                    // Status 11021 means the target code matched several groups.
                    throw new AmbiguousGroupFoundException(domain, targetGroup);
                }
                else if (errorCode == 1004)
                {
                    // Status 1004 means the link already exists.
                    throw new GroupDependencyAlreadyExistsException(domain, sourceGroup, targetGroup);
                }
                else
                {
                    // Any other code raises the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged AddGroupDependency.
                throw new DbAdapterException("AddGroupDependency", e);
            }
        }

        /// <summary>
        /// Remove group depedency.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="sourceGroup">The source group code.</param>
        /// <param name="targetGroup">The target group code.</param>
        public void RemoveGroupDependency(string domain, string sourceGroup, string targetGroup)
        {
            // Same validation as AddGroupDependency.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(sourceGroup, "sourceGroup");
            ValidationHelper.ValidateNotNullString(targetGroup, "targetGroup");
            try
            {
                OpenConnection();
                RemoveGroupDependencyInternal(domain, sourceGroup, targetGroup);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Removes a source-to-target link using the same side-split statuses as
        /// AddGroupDependencyInternal. Here 1004 means the link does not exist, the opposite of its
        /// meaning when adding.
        /// </summary>
        public string RemoveGroupDependencyInternal(string domain, string sourceGroup, string targetGroup)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REMOVEGROUPDEPENDENCY");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_SourceGroup", 255, sourceGroup);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_TargetGroup", 255, targetGroup);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is read once and matched against the branches below.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // The target code is returned on success and discarded by the wrapper.
                    return targetGroup;
                }
                else if (errorCode == 1020)
                {
                    throw new GroupNotFoundException(domain, sourceGroup);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousGroupFoundException(domain, sourceGroup);
                }
                else if (errorCode == 11020)
                {
                    throw new GroupNotFoundException(domain, targetGroup);
                }
                else if (errorCode == 11021)
                {
                    throw new AmbiguousGroupFoundException(domain, targetGroup);
                }
                else if (errorCode == 1004)
                {
                    // Status 1004 raises GroupDependencyNotFoundException, naming both groups.
                    throw new GroupDependencyNotFoundException(domain, sourceGroup, targetGroup);
                }
                else
                {
                    // Unmapped codes use the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged RemoveGroupDependency.
                throw new DbAdapterException("RemoveGroupDependency", e);
            }
        }
        #region Roles

        /// <summary>
        /// Returns information about role.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="role">The role code.</param>
        /// <returns><see cref="RoleInfo"/> with information about <paramref name="role"/>.</returns>
        public RoleInfo GetRole(string domain, string role)
        {
            // No validation before connecting; the domain and role code go to the procedure as
            // given.
            try
            {
                OpenConnection();
                return GetRoleInternal(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Single-role lookup with the same status-then-cursor sequence as the user and group
        /// lookups.
        /// </summary>
        public RoleInfo GetRoleInternal(string domain, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETROLE");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, role);

            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is converted through OracleDecimal.Value and SafeObjectToInt.
                int errorCode = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramErrorCode.Value).Value);

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        // A zero status with an empty cursor raises RoleNotFoundException.
                        if (!reader.Read())
                        {
                            throw new RoleNotFoundException(domain, role);
                        }

                        // CreateRoleFromReader maps the first row and fills Environment only if
                        // the cursor has an ENVID column.
                        return this.CreateRoleFromReader(reader);
                    }
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means no role with that code exists.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the code matched several roles.
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else
                {
                    // Any other code raises the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetRole.
                throw new DbAdapterException("GetRole", e);
            }
        }


        /// <summary>
        /// Returns all roles.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>Collection of <see cref="RoleInfo"/> with roles information.</returns>
        public IEnumerable<RoleInfo> GetRoles(string domain)
        {
            // Unfiltered role list for a domain; paging is in the SearchRolesInfo overload.
            try
            {
                OpenConnection();
                return GetRolesInternal(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists roles for the domain. The status is bound but not inspected.
        /// </summary>
        public IEnumerable<RoleInfo> GetRolesInternal(string domain)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETROLES");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);


            try
            {
                List<RoleInfo> rolesList = new List<RoleInfo>();
                // The cursor is opened after execution without a status check.
                cmd.ExecuteNonQuery();

                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows whose first column is null are skipped.
                        if (!reader.IsDBNull(0))
                        {
                            rolesList.Add(this.CreateRoleFromReader(reader));
                        }
                    }
                }

                // An empty result yields an empty array.
                return rolesList.ToArray();
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetRoles, shared with the search overload.
                throw new DbAdapterException("GetRoles", e);
            }
        }

        /// <summary>
        /// Returns all roles.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>Collection of <see cref="RoleInfo"/> with roles information.</returns>
        public IEnumerable<RoleInfo> GetRoles(string domain,SearchRolesInfo info,out int totalCount)
        {
            // totalCount is assigned only by the Internal method.
            try
            {
                OpenConnection();
                return GetRolesInternal(domain,info,out totalCount);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Paged role search by name and environment. info is used without a null check.
        /// </summary>
        public IEnumerable<RoleInfo> GetRolesInternal(string domain,SearchRolesInfo info,out int totalCount)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_SEARCHROLES");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, info.Name);
            // The environment filter is a plain string; it matches the ENVID value that
            // CreateRoleInternal writes.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Environment", 255, info.Environment);
            // Paging values are passed as they are, with no range check.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_First", info.First);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_Limit", info.Limit);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Direction", 255, info.Direction);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Order", 255, info.Order);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            // The total match count comes back separately from the page cursor.
            OracleParameter paramTotalCount = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_TotalCount", OracleDbType.Int32, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);


            try
            {
                List<RoleInfo> rolesList = new List<RoleInfo>();
                cmd.ExecuteNonQuery();

                // The total is read before the cursor, and the status is not inspected.
                totalCount = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramTotalCount.Value).Value);
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Null first-column rows are skipped from the page.
                        if (!reader.IsDBNull(0))
                        {
                            rolesList.Add(this.CreateRoleFromReader(reader));
                        }
                    }
                }

                // The page array is built before the connection closes.
                return rolesList.ToArray();
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetRoles.
                throw new DbAdapterException("GetRoles", e);
            }
        }

        /// <summary>
        /// Create role from reader.
        /// </summary>
        /// <param name="reader">The <see cref="DbDataReader"/> to read data from.</param>
        /// <returns>Class with role data.</returns>
        protected RoleInfo CreateRoleFromReader(DbDataReader reader)
        {
            // Maps one cursor row to RoleInfo by column name. All columns in the initializer must
            // exist in every role cursor read through this method.
            RoleInfo roleInfo = new RoleInfo
                                    {
                                        AccessSubjectId = ConvertHelper.SafeObjectToString(reader["AccessSubjectCode"]),
                                        Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                                        CreatedBy = ConvertHelper.SafeObjectToString(reader["CreatedBy"]),
                                        CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CreatedDate"]),
                                        ModifiedBy = ConvertHelper.SafeObjectToString(reader["ModifiedBy"]),
                                        ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["ModifiedDate"]),
                                        Profile = ConvertHelper.SafeObjectToString(reader["Profile"]),
                                        Description = ConvertHelper.SafeObjectToString(reader["Description"]),
                                        Name = ConvertHelper.SafeObjectToString(reader["Name"])
                                    };

            // Date text is filled only for present dates, using the "d" short-date specifier.
            if (roleInfo.CreatedDate.HasValue) roleInfo.CreatedDateText = ConvertHelper.SafeDateTimeToString(roleInfo.CreatedDate.Value, "d");
            if (roleInfo.ModifiedDate.HasValue) roleInfo.ModifiedDateText = ConvertHelper.SafeDateTimeToString(roleInfo.ModifiedDate.Value, "d");

            // ENVID is optional: the static IsColumnExist check lets this parser read cursors both
            // with and without an environment column.
            if (BaseDatabaseAdapter.IsColumnExist(reader, "ENVID"))
            {
                // Environment is left at its initial value when the column is absent.
                roleInfo.Environment = ConvertHelper.SafeObjectToString(reader["ENVID"]);
            }
            
            return roleInfo;
        }

        /// <summary>
        /// Creates new role.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="environment">The Environment code</param>
        /// <param name="info"><see cref="RoleInfo"/> with role data.</param>
        /// <returns>The code of the created role.</returns>
        public string CreateRole(string domain, string environment, RoleInfo info)
        {
            // The domain and the info object must be non-null; environment and role code are not
            // checked.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                return CreateRoleInternal(domain, environment, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Inserts one role. Unlike users and groups, v_ENVID takes the separate environment
        /// argument, and the row is created with v_IsDeleted set to 0.
        /// </summary>
        public string CreateRoleInternal(string domain, string environment, RoleInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEROLE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, info.ModifiedBy);
            // Description and Profile use the large-text binding.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Description", info.Description);
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", info.Profile);

            // LocalCode is an extra role field sent only on create; UpdateRoleInternal does not
            // send it.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_LOCALCODE", 255, info.LocalCode);            
            // The environment argument fills v_ENVID; for users and groups the domain fills that
            // slot instead.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ENVID", 255, environment);
            // v_IsDeleted is always sent as 0, so this method only ever creates active rows.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_IsDeleted", 0);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status alone decides the result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // The returned key is the caller's info.Code.
                    return info.Code;
                }
                else if (errorCode == 1004)
                {
                    //Role already exists
                    throw new RoleAlreadyExistsException(domain, info.Code);
                }
                else
                {
                    // Other codes raise CreateRoleException with a fixed message and the numeric
                    // code.
                    throw new CreateRoleException("Create role failed", errorCode);
                }
            }
            catch (OracleException e)
            {
                // Unlike CreateUser and CreateGroup, provider exceptions are wrapped here as
                // DbAdapterException tagged CreateRole.
                throw new DbAdapterException("CreateRole", e);
            }
        }


        /// <summary>
        /// Modify role data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="role">The role code to update.</param>
        /// <param name="info"><see cref="RoleInfo"/> with role data to be updated.</param>
        public void UpdateRole(string domain, string role, RoleInfo info)
        {
            // Only info is validated; domain and role code are not checked.
            ValidationHelper.ValidateNotNullObject(info, "info");
            try
            {
                OpenConnection();
                UpdateRoleInternal(domain, role, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// V_CODE comes from info.Code, so the RoleInfo's own code selects the row and the code
        /// argument is not sent. Environment and LocalCode are not part of the update.
        /// </summary>
        public void UpdateRoleInternal(string domain, string code, RoleInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEROLE");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_ModifiedBy", 255, info.ModifiedBy);
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Description", info.Description);
            // Description and Profile again use the large-text binding.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Profile", info.Profile);

            
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown; the exception names info.Code.
                    throw new RoleNotFoundException(domain, info.Code);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the code matched several roles.
                    throw new AmbiguousRoleFoundException(domain, info.Code);
                }
                else
                {
                    // The message embeds the status for unmapped codes.
                    throw new UpdateRoleException(string.Format("Update role failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Mark as deleted role.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="role">The role code.</param>
        public void DeleteRole(string domain, string role)
        {
            // Both domain and role code must be non-null.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(role, "role");
            try
            {
                OpenConnection();
                DeleteRoleInternal(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete procedure using 0, 1020, 1021 and 1023; unmapped codes become
        /// DeleteRoleException.
        /// </summary>
        public void DeleteRoleInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEROLE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is read right after execution.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new RoleNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousRoleFoundException(domain, code);
                }
                else if (errorCode == 1023)
                {
                    // Status 1023 raises RoleIsInUseException, which carries only the code.
                    throw new RoleIsInUseException(code);
                }
                else
                {
                    // The message embeds the status for unmapped codes.
                    throw new DeleteRoleException(string.Format("Delete role failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Delete role.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="role">The role code.</param>
        public void PurgeRole(string domain, string role)
        {
            // Same validation as DeleteRole.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(role, "role");
            try
            {
                OpenConnection();
                PurgeRoleInternal(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Purge procedure with the same mapping as DeleteRoleInternal, but unmapped codes raise
        /// PrincipalDbAdapterException.
        /// </summary>
        public void PurgeRoleInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEROLE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the role was purged.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    throw new RoleNotFoundException(domain, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousRoleFoundException(domain, code);
                }
                else if (errorCode == 1023)
                {
                    // A role still in use cannot be purged either.
                    throw new RoleIsInUseException(code);
                }
                else
                {
                    // Unmapped codes use the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }
        #endregion

        #region Membership
        /// <summary>
        /// Assigns user to group.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <param name="group">The group code.</param>
        public void GrantGroupToUser(string domain, string user, string group)
        {
            // No validation; null codes reach the procedure as they are.
            try
            {
                OpenConnection();
                GrantGroupToUserInternal(domain, user, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }
        /// <summary>
        /// Adds a user to a group. Statuses are split by entity: 1020 and 1021 refer to the group,
        /// 11020 and 11021 to the user.
        /// </summary>
        public void GrantGroupToUserInternal(string domain, string user, string group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GRANTGROUPTOUSER");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            // User and group are bound under V_USER and V_GROUP, not V_CODE, because two codes are
            // sent.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USER", 255, user);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_GROUP", 255, group);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result of the membership change.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // Zero means the membership was recorded; no status value is mapped to an
                    // existing membership here.
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the user is unknown.
                    throw new UserNotFoundException(domain, user);
                }
                else if (errorCode == 11021)
                {
                    // Status 11021 means the user code was ambiguous.
                    throw new AmbiguousUserFoundException(domain, user);
                }
                else
                {
                    // Any other code raises the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Revokes user from group.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <param name="group">The group code.</param>
        public void RevokeGroupFromUser(string domain, string user, string group)
        {
            // No validation, as with the grant.
            try
            {
                OpenConnection();
                RevokeGroupFromUserInternal(domain, user, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Removes a user from a group, with the same entity split as the grant: the 1020 family
        /// for the group, the 11020 family for the user.
        /// </summary>
        public void RevokeGroupFromUserInternal(string domain, string user, string group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REVOKEGROUPFROMUSER");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USER", 255, user);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_GROUP", 255, group);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the membership was removed. No status is mapped to a membership that
                // was absent.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the user is unknown.
                    throw new UserNotFoundException(domain, user);
                }
                else if (errorCode == 11021)
                {
                    throw new AmbiguousUserFoundException(domain, user);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Grants role to user.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <param name="role">The role code.</param>
        public void GrantRoleToUser(string domain, string user, string role)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                GrantRoleToUserInternal(domain, user, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Grants a role directly to a user. Here 1020 and 1021 refer to the role, and 11020 and
        /// 11021 to the user.
        /// </summary>
        public void GrantRoleToUserInternal(string domain, string user, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GRANTROLETOUSER");
            // The domain is bound under the name v_Domain in this method.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USER", 255, user);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_ROLE", 255, role);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the user is unknown.
                    throw new UserNotFoundException(domain, user);
                }
                else if (errorCode == 11021)
                {
                    // Status 11021 means the user code was ambiguous.
                    throw new AmbiguousUserFoundException(domain, user);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }
        /// <summary>
        /// Revokes role from user.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <param name="role">The role code.</param>
        public void RevokeRoleFromUser(string domain, string user, string role)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                RevokeRoleFromUserInternal(domain, user, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Revokes a user's direct role, with the same role/user split of statuses as the grant.
        /// </summary>
        public void RevokeRoleFromUserInternal(string domain, string user, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REVOKEROLEFROMUSER");
            // The domain is bound under the name v_DOMAIN in this method.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USER", 255, user);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_ROLE", 255, role);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the role was revoked.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the user is unknown.
                    throw new UserNotFoundException(domain, user);
                }
                else if (errorCode == 11021)
                {
                    throw new AmbiguousUserFoundException(domain, user);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Assign role to group.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        /// <param name="role">The role code.</param>
        public void GrantRoleToGroup(string domain, string group, string role)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                GrantRoleToGroupInternal(domain, group, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Grants a role to a group. Here 1020 and 1021 refer to the role, and 11020 and 11021 to
        /// the group.
        /// </summary>
        public void GrantRoleToGroupInternal(string domain, string group, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GRANTROLETOGROUP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            // The group goes in V_GROUP and the role in V_ROLE; the argument order in the
            // signature is group first, then role.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_GROUP", 255, group);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_ROLE", 255, role);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 11021)
                {
                    // Status 11021 means the group code was ambiguous.
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Revokes role from group.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        /// <param name="role">The role code.</param>
        public void RevokeRoleFromGroup(string domain, string group, string role)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                RevokeRoleFromGroupInternal(domain, group, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Revokes a role from a group, with the same role/group split as the grant.
        /// </summary>
        public void RevokeRoleFromGroupInternal(string domain, string group, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REVOKEROLEFROMGROUP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_GROUP", 255, group);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_ROLE", 255, role);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the role was revoked from the group.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else if (errorCode == 11020)
                {
                    // Status 11020 means the group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 11021)
                {
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
        }

        /// <summary>
        /// Gets user roles.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <returns>Collection of user roles.</returns>
        public IEnumerable<RoleInfo> GetUserRoles(string domain, string user)
        {
            // Domain-scoped variant of the user role query; compare GetTenantUserRoles, which
            // takes no domain.
            try
            {
                OpenConnection();
                return GetUserRolesInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists the roles the procedure returns for one user. Unlike GetTenantUserRolesInternal,
        /// this method maps 1020 and 1021 to user exceptions.
        /// </summary>
        public IEnumerable<RoleInfo> GetUserRolesInternal(string domain, string user)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERROLES");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, user);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<RoleInfo> roleInfoList = new List<RoleInfo>();
                cmd.ExecuteNonQuery();

                // The status is checked before the cursor is opened, so rows are read only on
                // zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                roleInfoList.Add(this.CreateRoleFromReader(reader));
                            }
                        }
                    }

                    // A user with no roles yields an empty array, not an exception.
                    return roleInfoList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the user is unknown in the domain.
                    throw new UserNotFoundException(domain, user);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the user code was ambiguous.
                    throw new AmbiguousUserFoundException(domain, user);
                }
                else
                {
                    // Any other code raises the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserRoles.
                throw new DbAdapterException("GetUserRoles", e);
            }
        }
        /// <summary>
        /// Gets group roles.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        /// <returns>Collection of group roles.</returns>
        public IEnumerable<RoleInfo> GetGroupRoles(string domain, string group)
        {
            // Domain-scoped variant of GetTenantGroupRoles.
            try
            {
                OpenConnection();

                return GetGroupRolesInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists a group's roles, with group-specific mapping of 1020 and 1021.
        /// </summary>
        public IEnumerable<RoleInfo> GetGroupRolesInternal(string domain, string group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETGROUPROLES");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<RoleInfo> roleInfoList = new List<RoleInfo>();
                cmd.ExecuteNonQuery();

                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                roleInfoList.Add(this.CreateRoleFromReader(reader));
                            }
                        }
                    }

                    // A group without roles yields an empty array.
                    return roleInfoList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the group code was ambiguous.
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetGroupRoles.
                throw new DbAdapterException("GetGroupRoles", e);
            }
        }

        /// <summary>
        /// Gets user groups.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="user">The user code.</param>
        /// <returns>Collection of user groups.</returns>
        public IEnumerable<GroupInfo> GetUserGroups(string domain, string user)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetUserGroupsInternal(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists the groups of one user, mapped with CreateGroupFromReader, so the cursor must
        /// carry all the group columns that parser reads.
        /// </summary>
        public IEnumerable<GroupInfo> GetUserGroupsInternal(string domain, string user)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERGROUPS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, user);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<GroupInfo> groupInfoList = new List<GroupInfo>();
                cmd.ExecuteNonQuery();

                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                groupInfoList.Add(this.CreateGroupFromReader(reader));
                            }
                        }
                    }

                    // A user in no group yields an empty array.
                    return groupInfoList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the user is unknown.
                    throw new UserNotFoundException(domain, user);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the user code was ambiguous.
                    throw new AmbiguousUserFoundException(domain, user);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserGroups.
                throw new DbAdapterException("GetUserGroups", e);
            }
        }

        /// <summary>
        /// Gets group users.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="group">The group code.</param>
        /// <returns>Collection of group users.</returns>
        public IEnumerable<UserInfo> GetGroupUsers(string domain, string group)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetGroupUsersInternal(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists a group's users, mapped with CreateUserFromReader, whose optional columns allow a
        /// reduced user row here.
        /// </summary>
        public IEnumerable<UserInfo> GetGroupUsersInternal(string domain, string group)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETGROUPUSERS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, group);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<UserInfo> userInfoList = new List<UserInfo>();
                cmd.ExecuteNonQuery();

                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                userInfoList.Add(this.CreateUserFromReader(reader));
                            }
                        }
                    }

                    // An empty group yields an empty array.
                    return userInfoList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the group is unknown.
                    throw new GroupNotFoundException(domain, group);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the group code was ambiguous.
                    throw new AmbiguousGroupFoundException(domain, group);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetGroupUsers.
                throw new DbAdapterException("GetGroupUsers", e);
            }
        }

        /// <summary>
        /// Results come back through the out collection rather than a return value. If the Internal
        /// method throws, the exception propagates and the caller receives no collection.
        /// </summary>
        public void GetUserAccessSubjectsByLogin(string domain, string login, out AccessSubjectEntryCollection dict)
        {
            try
            {
                OpenConnection();
                // The out parameter is forwarded directly; the Internal method assigns it before
                // executing the procedure.
                GetUserAccessSubjectsByLoginInternal(domain, login, out dict);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        #endregion

        /// <summary>
        /// Gets role groups.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="role">The role code.</param>
        /// <returns>Collection of role groups.</returns>
        public IEnumerable<GroupInfo> GetRoleGroups(string domain, string role)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();

                return GetRoleGroupsInternal(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists the groups that hold a role, mapped with CreateGroupFromReader.
        /// </summary>
        public IEnumerable<GroupInfo> GetRoleGroupsInternal(string domain, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETROLEGROUPS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, role);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<GroupInfo> groupInfoList = new List<GroupInfo>();
                cmd.ExecuteNonQuery();

                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                groupInfoList.Add(this.CreateGroupFromReader(reader));
                            }
                        }
                    }

                    // A role held by no group yields an empty array.
                    return groupInfoList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the role code was ambiguous.
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetRoleGroups.
                throw new DbAdapterException("GetRoleGroups", e);
            }
        }

        /// <summary>
        /// Gets role users.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="role">The role code.</param>
        /// <returns>Collection of role users.</returns>
        public IEnumerable<UserInfo> GetRoleUsers(string domain, string role)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetRoleUsersInternal(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists the users that hold a role, mapped with CreateUserFromReader.
        /// </summary>
        public IEnumerable<UserInfo> GetRoleUsersInternal(string domain, string role)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETROLEUSERS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, role);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<UserInfo> userInfoList = new List<UserInfo>();
                cmd.ExecuteNonQuery();

                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null first column are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                userInfoList.Add(this.CreateUserFromReader(reader));
                            }
                        }
                    }

                    // A role held by no user yields an empty array.
                    return userInfoList.ToArray();
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the role is unknown.
                    throw new RoleNotFoundException(domain, role);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the role code was ambiguous.
                    throw new AmbiguousRoleFoundException(domain, role);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetRoleUsers.
                throw new DbAdapterException("GetRoleUsers", e);
            }

        }

        /// <summary>
        /// Collects the access subjects tied to a login into an AccessSubjectEntryCollection.
        /// Unlike the other parsers, this method reads columns by position, so the cursor's column
        /// order is part of the contract.
        /// </summary>
        protected  void GetUserAccessSubjectsByLoginInternal(string domain, string login, out AccessSubjectEntryCollection dict)
        {
            DbCommand cmd = this.GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERASBYLOGIN");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_LOGIN", 255, login);

            // The subjects arrive through the cv_1 cursor.
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);
            // An NVarchar2 output of size 255 is bound for the user's own access subject code, but
            // its value is not read in this method.
            var paramUserAccessSubjectCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "V_USERACCESSSUBJECTCODE", OracleDbType.NVarchar2, 255, null, ParameterDirection.Output);

            try
            {
                // The collection is created before execution, so the out parameter already holds
                // an empty collection when the procedure runs.
                dict = new AccessSubjectEntryCollection();
                cmd.ExecuteNonQuery();

                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Column 0 is the subject code. GetString expects a non-null value,
                            // and no null check is made.
                            string accessSubjectCode = reader.GetString(0);
                            // Column 1 is numeric: it is read as a decimal, truncated to int and
                            // cast to AccessSubjectType without checking that the value is a
                            // defined member.
                            AccessSubjectType accessSubjectType = (AccessSubjectType) (int) reader.GetDecimal(1);
                            // Columns 2 and 3 are the name and the title, which are also read as
                            // non-null strings.
                            string accessSubjectName = reader.GetString(2);
                            string accessSubjectTitle = reader.GetString(3);

                            // Entries are added in cursor order; duplicates are handled by
                            // whatever AccessSubjectEntryCollection.Add does.
                            dict.Add(new AccessSubjectEntry(accessSubjectCode, accessSubjectType, accessSubjectName, accessSubjectTitle));
                        }
                    }

                    // Returns with the filled collection; the next checks run only for non-zero
                    // statuses.
                    return;
                }

                if (errorCode == 1020)
                {
                    // Status 1020 means the login is unknown. The exception receives the login
                    // where a user code would normally go.
                    throw new UserNotFoundException(domain, login);
                }

                if (errorCode == 1021)
                {
                    // Status 1021 means the login matched several users.
                    throw new AmbiguousUserFoundException(domain, login);
                }

                // Any other non-zero code raises the generic adapter exception.
                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserAccessSubjectsByLogin.
                throw new DbAdapterException("GetUserAccessSubjectsByLogin", e);
            }
        }

        /// <summary>
        /// Resolves a login to one UserInfo. It is shared by GetUserByLogin and both by-login
        /// preference methods, which depend on the Code of the returned user.
        /// </summary>
        protected UserInfo GetUserByLoginInternal(string domain, string login)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERBYLOGIN");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_LOGIN", 255, login);

            // The status is added before the cursor here; with binding by name this order does not
            // change how the procedure receives them.
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is converted through OracleDecimal.Value and SafeObjectToInt.
                int errorCode = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramErrorCode.Value).Value);

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        // A zero status with no row raises UserNotFoundForLoginException, the same
                        // as status 1020.
                        if (!reader.Read())
                        {
                            throw new UserNotFoundForLoginException(domain, login);
                        }

                        // Only the first row is mapped.
                        return this.CreateUserFromReader(reader);
                    }
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means no user has this login.
                    throw new UserNotFoundForLoginException(domain, login);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the login matched several users.
                    throw new AmbiguousUserFoundException(domain, login);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserByLoginInternal.
                throw new DbAdapterException("GetUserByLoginInternal", e);
            }
        }

        /// <summary>
        /// Looks up one user by email within a domain, using the same status and cursor sequence as
        /// the login lookup.
        /// </summary>
        protected UserInfo GetUserByEmailInternal(string domain, string email)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERBYEMAIL");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_EMAIL", 255, email);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);

            try
            {
                cmd.ExecuteNonQuery();
                // The status is converted through OracleDecimal.Value and SafeObjectToInt.
                int errorCode = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramErrorCode.Value).Value);

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        if (!reader.Read())
                        {
                            // A zero status with no row raises UserNotFoundForEmailException.
                            throw new UserNotFoundForEmailException(domain, email);
                        }

                        // Only the first row is mapped, by the shared user parser.
                        return this.CreateUserFromReader(reader);
                    }
                }
                else if (errorCode == 1020)
                {
                    throw new UserNotFoundForLoginException(domain, email);
                }
                else if (errorCode == 1021)
                {
                    // Status 1021 means the email matched several users.
                    throw new AmbiguousUserFoundException(domain, email);
                }
                else
                {
                    // Unmapped codes raise the generic adapter exception.
                    throw new PrincipalDbAdapterException(errorCode);
                }
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetUserByEmailInternal.
                throw new DbAdapterException("GetUserByEmailInternal", e);
            }
        }

        /// <summary>
        /// Gets users access subjects list data.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>An <see cref="AccessSubjectInfo"/> collection with ccess subject data.</returns>
        public AccessSubjectInfo[] GetAccessSubjects(string domain)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetAccessSubjectsInternal(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Gets pools list.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <returns>An array of <see cref="PoolInfo"/> with pool data.</returns>
        public PoolInfo[] GetPools(string domain)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetPoolsInternal(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Lists every access subject of a domain. Each row is mapped, with no skip of rows whose
        /// first column is null.
        /// </summary>
        protected AccessSubjectInfo[] GetAccessSubjectsInternal(string domain)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETASUBJECTS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                List<AccessSubjectInfo> info = new List<AccessSubjectInfo>();
                cmd.ExecuteNonQuery();
                // The status is checked before the cursor is opened.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // CreateAccessSubjectFromReader reads its columns by name, so all
                            // seven must be present.
                            info.Add(this.CreateAccessSubjectFromReader(reader));
                        }
                    }

                    // An empty result yields an empty array.
                    return info.ToArray();
                }

                // Any non-zero status raises the generic adapter exception.
                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetAccessSubjects.
                throw new DbAdapterException("GetAccessSubjects", e);
            }
        }

        /// <summary>
        /// Maps one access-subject row. Type is kept as a string here, whereas the by-login method
        /// converts its type column to an enum.
        /// </summary>
        protected AccessSubjectInfo CreateAccessSubjectFromReader(DbDataReader reader)
        {
            AccessSubjectInfo info = new AccessSubjectInfo
            {
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                CreatedBy = ConvertHelper.SafeObjectToString(reader["CreatedBy"]),
                CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CreatedDate"]),
                ModifiedBy = ConvertHelper.SafeObjectToString(reader["ModifiedBy"]),
                ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["ModifiedDate"]),
                Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                Type = ConvertHelper.SafeObjectToString(reader["Type"]),
            };

            // No date text fields are filled for access subjects, unlike the group and role
            // parsers.
            return info;
        }

        /// <summary>
        /// Lists the pools of a domain, mapped with CreatePoolFromReader.
        /// </summary>
        protected PoolInfo[] GetPoolsInternal(string domain)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETPOOLS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.ReturnValue);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.Output);

            try
            {
                List<PoolInfo> info = new List<PoolInfo>();
                cmd.ExecuteNonQuery();
                // Rows are read only when the status is zero.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();

                if (errorCode == 0)
                {
                    using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Every row is mapped, with no check for a null first column.
                            info.Add(this.CreatePoolFromReader(reader));
                        }
                    }

                    // An empty result yields an empty array.
                    return info.ToArray();
                }

                // Any non-zero status raises the generic adapter exception.
                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (OracleException e)
            {
                // Provider failures are tagged GetPools.
                throw new DbAdapterException("GetPools", e);
            }
        }

        /// <summary>
        /// Maps the three pool columns by name; each must be present in the cursor.
        /// </summary>
        protected PoolInfo CreatePoolFromReader(DbDataReader reader)
        {
            PoolInfo info = new PoolInfo
            {
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                AccessSubject = ConvertHelper.SafeObjectToString(reader["AccessSubject"]),
            };

            return info;
        }

        #region UserSignatures

        /// <summary>
        /// Gets user signatures list.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="userCode">User code.</param>
        /// <returns>An <see cref="IEnumerable{UserSignature}"/> collection of <see cref="UserSignature"/>.</returns>
        public IEnumerable<UserSignature> GetUserSignatures(string domain, string userCode)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetUserSignaturesInternal(domain, userCode);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }


        /// <summary>
        /// Lists a user's signatures. Statuses 1020 and 1021 refer to the user; any other status
        /// falls through to reading the cursor.
        /// </summary>
        protected IEnumerable<UserSignature> GetUserSignaturesInternal(string domain, string userCode)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERSIGNATURES");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, userCode);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status 1020 raises UserNotFoundException before the cursor is touched.
                if ((OracleDecimal)paramErrorCode.Value == 1020)
                {
                    throw new UserNotFoundException(domain, userCode);
                }
                else if ((OracleDecimal)paramErrorCode.Value == 1021)
                {
                    throw new AmbiguousUserFoundException(domain, userCode);
                }

                // The list is created only after the status checks have passed.
                List<UserSignature> userSignatures = new List<UserSignature>();
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows with a null first column are skipped.
                        if (!reader.IsDBNull(0))
                        {
                            userSignatures.Add(this.CreateUserSignatureFromReader(reader));
                        }
                    }
                }

                // A user without signatures yields an empty array.
                return userSignatures.ToArray();
            }
            catch (OracleException e)
            {
                // The wrap message comes from the localized resource in LocManager.Exceptions
                // rather than a literal operation name.
                throw new DbAdapterException(LocManager.Exceptions.UserSignatures_DbAdapter_GetUserSignaturesInternal, e);
            }
        }

        /// <summary>
        /// Gets user signature.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="userCode">User Code.</param>
        /// <param name="code">UserSignatures Code.</param>
        /// <returns>A <see cref="UserSignature"/> with user signature data.</returns>
        public UserSignature GetUserSignature(string domain, string userCode, string code)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetUserSignatureInternal(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Fetches one signature by user code and signature code. Here 1020 and 1021 refer to the
        /// signature, not the user.
        /// </summary>
        protected UserSignature GetUserSignatureInternal(string domain, string userCode, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERSIGNATURE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, userCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status 1020 raises UserSignatureNotFoundException with all three identifiers.
                if ((OracleDecimal)paramErrorCode.Value == 1020)
                {
                    throw new UserSignatureNotFoundException(domain, userCode, code);
                }
                else if ((OracleDecimal)paramErrorCode.Value == 1021)
                {
                    throw new AmbiguousUserSignatureFoundException(domain, userCode, code);
                }

                // Other statuses fall through to the cursor.
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    // If there is no row, or the first column is null, nothing is returned inside
                    // the block and the method ends with null.
                    if (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            return this.CreateUserSignatureFromReader(reader);
                        }
                    }
                }
            }
            catch (OracleException e)
            {
                throw new DbAdapterException(LocManager.Exceptions.UserSignatures_DbAdapter_GetUserSignaturesInternal, e);
            }

            // Reached when no usable row was found, so callers must handle a null signature rather
            // than an exception.
            return null;
        }

        /// <summary>
        /// Create user signature.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="obj"><see cref="UserSignature"/> with user signature data to be created.</param>
        /// <returns>The key of the created user signature.</returns>
        public string CreateUserSignature(string domain, UserSignature obj)
        {
            // No validation; a null obj fails when the Internal method reads its fields.
            try
            {
                OpenConnection();
                return CreateUserSignatureInternal(domain, obj);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }
        #endregion

        /// <summary>
        /// Inserts one signature for a user. Statuses 1020 and 1021 refer to the user, and 1004 to
        /// a duplicate signature code.
        /// </summary>
        protected string CreateUserSignatureInternal(string domain, UserSignature obj)

        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEUSERSIGNATURE");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, obj.UserCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, obj.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, obj.Name);
            // The signature body uses the large-text binding.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Body", obj.Body);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status alone decides the result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // The returned key is the caller's obj.Code.
                    return obj.Code;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the owning user is unknown.
                    throw new UserNotFoundException(domain, obj.UserCode);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserFoundException(domain, obj.UserCode);
                }

                else if (errorCode == 1004)
                {
                    //UserSignature already exists
                    throw new UserSignatureAlreadyExistsException(domain, obj.UserCode, obj.Code);
                }
                else
                {
                    // Other codes raise CreateUserSignatureException with a localized message.
                    throw new CreateUserSignatureException(LocManager.Exceptions.UserSignatures_DbAdapter_CreateUserSignatureFailed, errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Everything else is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Update user signature.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="obj"><see cref="UserSignature"/> with user signature data to be updated.</param>
        public void UpdateUserSignature(string domain, UserSignature obj)
        {
            try
            {
                OpenConnection();
                UpdateUserSignatureInternal(domain, obj);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Updates one signature. Here 1020 and 1021 refer to the signature identified by
        /// obj.UserCode and obj.Code.
        /// </summary>
        protected void UpdateUserSignatureInternal(string domain, UserSignature obj)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSERSIGNATURE");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, obj.UserCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, obj.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, obj.Name);
            // Name and Body are rewritten; Body uses the large-text binding.
            OracleDatabaseAdapterHelper.AddLargeTextParam(cmd, "v_Body", obj.Body);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the signature is unknown for that user.
                    throw new UserSignatureNotFoundException(domain, obj.UserCode, obj.Code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserSignatureFoundException(domain, obj.UserCode, obj.Code);
                }
                else
                {
                    // Other codes raise UpdateUserSignatureException with a localized message.
                    throw new UpdateUserSignatureException(LocManager.Exceptions.UserSignatures_DbAdapter_UpdateUserSignatureFailed, errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Everything else is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Deletes user signature.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="userCode">User code.</param>
        /// <param name="code">User Signature code.</param>
        public void DeleteUserSignature(string domain, string userCode, string code)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                DeleteUserSignatureInternal(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Deletes one signature, with 1020 and 1021 mapped to signature exceptions.
        /// </summary>
        protected void DeleteUserSignatureInternal(string domain, string userCode, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEUSERSIGNATURE");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, userCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the signature was removed.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the signature is unknown.
                    throw new UserSignatureNotFoundException(domain, userCode, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserSignatureFoundException(domain, userCode, code);
                }
                else
                {
                    // Other codes raise DeleteUserSignatureException with a localized message.
                    throw new DeleteUserSignatureException(LocManager.Exceptions.UserSignatures_DbAdapter_DeleteUserSignatureFailed, errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Everything else is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Maps the four signature columns by name; Body is read as a string like the others.
        /// </summary>
        protected UserSignature CreateUserSignatureFromReader(DbDataReader reader)
        {
            UserSignature info = new UserSignature
            {
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                UserCode = ConvertHelper.SafeObjectToString(reader["UserCode"]),
                Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                Body = ConvertHelper.SafeObjectToString(reader["Body"]),
            };

            return info;
        }

        #region UserStamps

        /// <summary>
        /// Gets user stamps list.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="userCode">User code.</param>
        /// <returns>An <see cref="IEnumerable{UserStamp}"/> collection of <see cref="UserStamp"/>.</returns>
        public IEnumerable<UserStamp> GetUserStamps(string domain, string userCode)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetUserStampsInternal(domain, userCode);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }


        /// <summary>
        /// Lists a user's stamps, with the same sequence as GetUserSignaturesInternal: user-level
        /// 1020 and 1021, then the cursor.
        /// </summary>
        protected IEnumerable<UserStamp> GetUserStampsInternal(string domain, string userCode)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERSTAMPS");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, userCode);
            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status 1020 raises UserNotFoundException before the cursor is touched.
                if ((OracleDecimal)paramErrorCode.Value == 1020)
                {
                    throw new UserNotFoundException(domain, userCode);
                }
                else if ((OracleDecimal)paramErrorCode.Value == 1021)
                {
                    throw new AmbiguousUserFoundException(domain, userCode);
                }

                // Other statuses fall through to the cursor read.
                List<UserStamp> userStamps = new List<UserStamp>();
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows with a null first column are skipped.
                        if (!reader.IsDBNull(0))
                        {
                            userStamps.Add(this.CreateUserStampFromReader(reader));
                        }
                    }
                }

                // A user without stamps yields an empty array.
                return userStamps.ToArray();
            }
            catch (OracleException e)
            {
                // The wrap message comes from a localized resource.
                throw new DbAdapterException(LocManager.Exceptions.UserStamps_DbAdapter_GetUserStampsInternal, e);
            }
        }

        /// <summary>
        /// Gets user stamps.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="userCode">User Code.</param>
        /// <param name="code">UserStamps Code.</param>
        /// <returns>A <see cref="UserStamp"/> with user stamps.</returns>
        public UserStamp GetUserStamp(string domain, string userCode, string code)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                return GetUserStampInternal(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Fetches one stamp. Here 1020 and 1021 refer to the stamp, and the method returns null
        /// when no usable row exists.
        /// </summary>
        protected UserStamp GetUserStampInternal(string domain, string userCode, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETUSERSTAMP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, userCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramCur = OracleDatabaseAdapterHelper.AddDbParam(cmd, "cv_1", OracleDbType.RefCursor, 0, null, ParameterDirection.Output);
            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status 1020 raises UserStampNotFoundException with all three identifiers.
                if ((OracleDecimal)paramErrorCode.Value == 1020)
                {
                    throw new UserStampNotFoundException(domain, userCode, code);
                }
                else if ((OracleDecimal)paramErrorCode.Value == 1021)
                {
                    throw new AmbiguousUserStampFoundException(domain, userCode, code);
                }

                // Other statuses fall through to the cursor.
                using (OracleDataReader reader = ((OracleRefCursor)paramCur.Value).GetDataReader())
                {
                    // Only a first row with a non-null first column produces a result.
                    if (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            return this.CreateUserStampFromReader(reader);
                        }
                    }
                }
            }
            catch (OracleException e)
            {
                // The wrap message comes from a localized resource.
                throw new DbAdapterException(LocManager.Exceptions.UserStamps_DbAdapter_GetUserStampInternal, e);
            }

            // Reached when no usable row was found; callers must handle null.
            return null;
        }

        /// <summary>
        /// Create user stamps.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="obj"><see cref="UserStamp"/> with user stamps data to be created.</param>
        /// <returns>The key of the created user stamps.</returns>
        public string CreateUserStamp(string domain, UserStamp obj)
        {
            // No validation; a null obj fails inside the Internal method.
            try
            {
                OpenConnection();
                return CreateUserStampInternal(domain, obj);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }
        #endregion

        /// <summary>
        /// Inserts one stamp for a user. Statuses 1020 and 1021 refer to the user, and 1004 to a
        /// duplicate stamp code.
        /// </summary>
        protected string CreateUserStampInternal(string domain, UserStamp obj)

        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEUSERSTAMP");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, obj.UserCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, obj.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, obj.Name);
            // The stamp Uri goes through the 255-sized string binding.
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Uri", 255, obj.Uri);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // The status alone decides the result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    // The returned key is the caller's obj.Code.
                    return obj.Code;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the owning user is unknown.
                    throw new UserNotFoundException(domain, obj.UserCode);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserFoundException(domain, obj.UserCode);
                }

                else if (errorCode == 1004)
                {
                    //UserStamp already exists
                    throw new UserStampAlreadyExistsException(domain, obj.UserCode, obj.Code);
                }
                else
                {
                    // Other codes raise CreateUserStampException with a localized message.
                    throw new CreateUserStampException(LocManager.Exceptions.UserStamps_DbAdapter_CreateUserStampFailed, errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Everything else is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Update user stamps.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="obj"><see cref="UserStamp"/> with user stamps data to be updated.</param>
        public void UpdateUserStamp(string domain, UserStamp obj)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                UpdateUserStampInternal(domain, obj);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Updates one stamp's name and Uri. Here 1020 and 1021 refer to the stamp.
        /// </summary>
        protected void UpdateUserStampInternal(string domain, UserStamp obj)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSERSTAMP");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, obj.UserCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, obj.Code);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Name", 255, obj.Name);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Uri", 255, obj.Uri);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Status is the only result.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the stamp is unknown for that user.
                    throw new UserStampNotFoundException(domain, obj.UserCode, obj.Code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserStampFoundException(domain, obj.UserCode, obj.Code);
                }
                else
                {
                    // Other codes raise UpdateUserStampException with a localized message.
                    throw new UpdateUserStampException(LocManager.Exceptions.UserStamps_DbAdapter_UpdateUserStampFailed, errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Everything else is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Deletes user stamps.
        /// </summary>
        /// <param name="domain">The principal service domain.</param>
        /// <param name="userCode">User code.</param>
        /// <param name="code">User Stamps code.</param>
        public void DeleteUserStamp(string domain, string userCode, string code)
        {
            // No validation before connecting.
            try
            {
                OpenConnection();
                DeleteUserStampInternal(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw; //never happend
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Deletes one stamp, with 1020 and 1021 mapped to stamp exceptions.
        /// </summary>
        protected void DeleteUserStampInternal(string domain, string userCode, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEUSERSTAMP");
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_USERCODE", 255, userCode);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "V_CODE", 255, code);

            OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                // Zero means the stamp was removed.
                int errorCode = ((OracleDecimal)paramErrorCode.Value).ToInt32();
                if (errorCode == 0)
                {
                    return;
                }
                else if (errorCode == 1020)
                {
                    // Status 1020 means the stamp is unknown.
                    throw new UserStampNotFoundException(domain, userCode, code);
                }
                else if (errorCode == 1021)
                {
                    throw new AmbiguousUserStampFoundException(domain, userCode, code);
                }
                else
                {
                    // Other codes raise DeleteUserStampException with a localized message.
                    throw new DeleteUserStampException(LocManager.Exceptions.UserStamps_DbAdapter_DeleteUserStampFailed, errorCode);
                }
            }
            catch (OracleException)
            {
                // Provider exceptions pass through unwrapped.
                throw;
            }
            catch (Exception)
            {
                // Everything else is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Maps the four stamp columns by name.
        /// </summary>
        protected UserStamp CreateUserStampFromReader(DbDataReader reader)
        {
            UserStamp info = new UserStamp
            {
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                UserCode = ConvertHelper.SafeObjectToString(reader["UserCode"]),
                Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                Uri = ConvertHelper.SafeObjectToString(reader["Uri"]),
            };

            return info;
        }
        #endregion


        #region Read parsers

        /// <summary>
        /// Maps a user row for all the user queries here. The initializer's columns are required in
        /// every such cursor, while Status, FirstName and LastName are read only when present, so
        /// list procedures can return a narrower row.
        /// </summary>
        protected UserInfo CreateUserFromReader(DbDataReader reader)
        {
            // Source is converted with SafeIntToEnum, with a fixed Source value passed as the
            // fallback.
            UserInfo user = new UserInfo
            {
                AccessSubjectId = ConvertHelper.SafeObjectToString(reader["AccessSubjectCode"]),
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                CreatedBy = ConvertHelper.SafeObjectToString(reader["CreatedBy"]),
                CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CreatedDate"]),
                Login = ConvertHelper.SafeObjectToString(reader["Login"]),
                ModifiedBy = ConvertHelper.SafeObjectToString(reader["ModifiedBy"]),
                ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["ModifiedDate"]),
                Profile = ConvertHelper.SafeObjectToString(reader["Profile"]),
                Source = ConvertHelper.SafeIntToEnum<Source>(ConvertHelper.SafeObjectToInt(reader["Source"]), Source.Braverex),
                Name = ConvertHelper.SafeObjectToString(reader["Name"]),
            };
            // Without a Status column, user.Status keeps the initial value UserInfo gives it. With
            // the column, Status.Disabled is passed as the fallback for the conversion.
            if (IsColumnExist((IDataReader) reader, "Status"))
            {
                user.Status = ConvertHelper.SafeIntToEnum<Status>(ConvertHelper.SafeObjectToInt(reader["Status"]), Status.Disabled);
            }
            // FirstName and LastName are filled only from cursors that include them.
            if (IsColumnExist((IDataReader)reader, "FirstName"))
            {
                user.FirstName = ConvertHelper.SafeObjectToString(reader["FirstName"]);
            }

            if (IsColumnExist((IDataReader)reader, "LastName"))
            {
                user.LastName = ConvertHelper.SafeObjectToString(reader["LastName"]);
            }

            return user;
        }

        /// <summary>
        /// Maps a full profile row. All columns in the initializer, including the four title
        /// columns, are required; the numeric identifiers and Photo are optional.
        /// </summary>
        protected UserProfileInfo CreateUserProfileFromReader(DbDataReader reader)
        {
            UserProfileInfo info = new UserProfileInfo
            {
                Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                FirstName = ConvertHelper.SafeObjectToString(reader["FirstName"]),
                LastName = ConvertHelper.SafeObjectToString(reader["LastName"]),
                Email = ConvertHelper.SafeObjectToString(reader["Email"]),
                Fax = ConvertHelper.SafeObjectToString(reader["Fax"]),
                Phone = ConvertHelper.SafeObjectToString(reader["Phone"]),
                Birthday = ConvertHelper.SafeObjectToDateTime(reader["Birthday"]),
                Title = ConvertHelper.SafeObjectToString(reader["Title"]),
                Position = ConvertHelper.SafeObjectToString(reader["Position"]),
                Street = ConvertHelper.SafeObjectToString(reader["Street"]),
                City = ConvertHelper.SafeObjectToString(reader["City"]),
                State = ConvertHelper.SafeObjectToString(reader["State"]),
                SkypeId = ConvertHelper.SafeObjectToString(reader["SkypeId"]),
                CustomUserId = ConvertHelper.SafeObjectToString(reader["CustomUserId"]),
                Supervisor = ConvertHelper.SafeObjectToString(reader["Supervisor"]),
                Zip = ConvertHelper.SafeObjectToString(reader["Zip"]),
                CellPhone = ConvertHelper.SafeObjectToString(reader["CellPhone"]),
                CountryTitle = ConvertHelper.SafeObjectToString(reader["CountryTitle"]),
                LocaleTitle = ConvertHelper.SafeObjectToString(reader["LocaleTitle"]),
                LanguageTitle = ConvertHelper.SafeObjectToString(reader["LanguageTitle"]),
                ZoneTitle = ConvertHelper.SafeObjectToString(reader["ZoneTitle"]),
            };

            // BirthdayText is formatted with the "d" short-date specifier only when a birthday
            // value was read.
            if (info.Birthday.HasValue && IsColumnExist(reader, "Birthday")) info.BirthdayText = ConvertHelper.SafeDateTimeToString(info.Birthday.Value, "d");
            // Locale, Country, Language and Timezone are read as long identifiers when their
            // columns exist; otherwise they keep the initial values of UserProfileInfo.
            if (IsColumnExist(reader, "Locale")) info.Locale = ConvertHelper.SafeObjectToLong(reader["Locale"]);
            if (IsColumnExist(reader, "Country")) info.Country = ConvertHelper.SafeObjectToLong(reader["Country"]);
            // Photo is optional, which lets profile cursors leave out the picture.
            if (IsColumnExist(reader, "Photo")) info.Photo = ConvertHelper.SafeObjectToString(reader["Photo"]);
            if (IsColumnExist(reader, "Language")) info.Language = ConvertHelper.SafeObjectToLong(reader["Language"]);
            if (IsColumnExist(reader, "Timezone")) info.Timezone = ConvertHelper.SafeObjectToLong(reader["Timezone"]);
            // Fields whose columns are absent stay at their defaults.
            return info;
        }

        /// <summary>
        /// Maps a preference row. The three title columns are required, and ZoneTitle fills
        /// TimezoneTitle.
        /// </summary>
        protected UserPreferenceInfo CreateUserPreferenceFromReader(DbDataReader reader)
        {
            UserPreferenceInfo info = new UserPreferenceInfo
            {
                LocaleTitle = ConvertHelper.SafeObjectToString(reader["LocaleTitle"]),
                LanguageTitle = ConvertHelper.SafeObjectToString(reader["LanguageTitle"]),
                TimezoneTitle = ConvertHelper.SafeObjectToString(reader["ZoneTitle"]),
            };

            // The numeric identifiers and LocaleCode are read only when their columns exist.
            if (IsColumnExist(reader, "Locale")) info.Locale = ConvertHelper.SafeObjectToLong(reader["Locale"]);
            if (IsColumnExist(reader, "LocaleCode")) info.LocaleCode = ConvertHelper.SafeObjectToString(reader["LocaleCode"]);
            if (IsColumnExist(reader, "Language")) info.Language = ConvertHelper.SafeObjectToLong(reader["Language"]);
            if (IsColumnExist(reader, "Timezone")) info.Timezone = ConvertHelper.SafeObjectToLong(reader["Timezone"]);
            // Missing optional columns leave the defaults of UserPreferenceInfo in place.
            return info;
        }

        #endregion

        /// <summary>
        /// Supplies the Oracle command type for the base adapter.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            // BindByName makes ODP.NET match parameters to the procedure's arguments by name
            // instead of by the order they were added, which is why the Add calls above can appear
            // in any order.
            return new OracleCommand {BindByName = true};
        }

        /// <summary>
        /// Session exceptions, InvalidSessionException and SessionNotFoundException, skip the base
        /// handling; the wrappers' bare throw then rethrows them unchanged. Every other exception
        /// goes to base.HandleException.
        /// </summary>
        protected override void HandleException(Exception exception)
        {
            if (!(exception is InvalidSessionException) && !(exception is SessionNotFoundException))
                base.HandleException(exception);
        }
    }
}
