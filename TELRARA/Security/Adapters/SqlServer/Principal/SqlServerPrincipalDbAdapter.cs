/*
 * Maps users, groups, roles, the links between them, access subjects, pools, user profiles,
 * preferences, signatures and stamps onto SQL Server stored procedures. Each public method opens
 * the connection managed by BaseDatabaseAdapter and calls its ...Internal partner. On failure it
 * passes the exception to HandleException and rethrows it, and it closes the connection in a
 * finally block. The Internal methods assume the connection is already open. They build a
 * stored-procedure command, add typed input parameters and an integer return-value parameter, run
 * it, and turn the procedure's status code into a result or a specific domain exception. Rows
 * become domain objects through the Create...FromReader mappers, which the read methods share.
 */
namespace TELRARA.Security.Adapters.SqlServer.Principal
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlClient;
    
	using TELRARA.Framework.Util;

	using TELRARA.Framework.Security;

	using TELRARA.Security.Common.Domain;
	using TELRARA.Security.Common.Exceptions;
	using TELRARA.Security.Common.Exceptions.Role;
	using TELRARA.Security.Common.Exceptions.Group;
	using TELRARA.Security.Common.Exceptions.Session;
	using TELRARA.Security.Common.Adapters;
	using TELRARA.Security.Common.Exceptions.User;
    using TELRARA.Security.Common.Adapters.Interfaces;

	using TELRARA.Framework.Service.Exceptions;
	using TELRARA.Framework.Service.Adapters.Data;
	using TELRARA.Framework.Service.Adapters.Domain;
    
	using TELRARA.Security.Exceptions;

    using Braverex.Localization.Common;

	/// <summary>
	/// Every public method here brackets its work with OpenConnection and CloseConnection from the
	/// base class. The Internal methods never open or close anything themselves. They must
	/// therefore run inside such a bracket, which is why GetUserPreferenceByLogin and
	/// UpdateUserPreferenceByLogin can chain two Internal calls inside one open/close pair.
	/// </summary>
	internal class SqlServerDbAdapter : BaseDatabaseAdapter, IPrincipalAdapter
	{
		#region .ctor
		/// <summary>
		/// Hands the configuration straight to BaseDatabaseAdapter; this class declares no fields
		/// of its own.
		/// </summary>
		public SqlServerDbAdapter(DbAdapterConfiguration configuration)
			: base(configuration)
		{}
		#endregion
		#region CreateProviderFactory
		/// <summary>
		/// Returns the shared SqlClientFactory singleton, which ties this adapter to the
		/// System.Data.SqlClient provider.
		/// </summary>
		public override DbProviderFactory CreateProviderFactory()
		{
			return SqlClientFactory.Instance;
		}
		#endregion

		#region GetTenantUserRoles

		/// <summary>
		/// Reads the roles of a user identified only by code, with no domain argument. It follows
		/// the wrapper shape used throughout: open, delegate, hand any failure to HandleException,
		/// rethrow, and close in finally.
		/// </summary>
		public IEnumerable<RoleInfo> GetTenantUserRoles(string user)
		{
			try
			{
				OpenConnection();
				return GetTenantUserRolesInternal(user);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				// A bare throw rethrows the caught exception with its original stack trace, so
				// HandleException can observe a failure but cannot replace the exception the
				// caller receives.
				throw;
			}
			finally
			{
				// Runs on success and on failure alike, so a domain exception thrown by the
				// Internal method still releases the connection.
				CloseConnection();
			}
		}

		/// <summary>
		/// Runs TELRARA_GETALLUSERROLES for one user code and collects a RoleInfo for each usable
		/// row. The status code is judged only after all rows are read. Error.Success returns the
		/// collected roles as an array. The two by-code user lookup failures become
		/// UserByCodeNotFoundException or AmbiguousUserByCodeFoundException, and any other code
		/// becomes PrincipalDbAdapterException carrying that number.
		/// </summary>
		public IEnumerable<RoleInfo> GetTenantUserRolesInternal(string user)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETALLUSERROLES");

			// With CommandType.StoredProcedure, SqlClient binds parameters to the procedure by
			// name, so these names must match the procedure's declared parameters.
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, user);

			// A ReturnValue parameter receives the integer from the procedure's RETURN statement,
			// which is how every procedure called in this class reports its status.
			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> roles = new List<RoleInfo>();
				// Get a reader for all roles
				DbDataReader reader = cmd.ExecuteReader();
				// Add DbRole instance for each role that exists in database.
				while (reader.Read())
				{
					// A row whose first column is NULL is skipped, so it never reaches
					// CreateRoleFromReader and adds nothing to the result.
					if (!reader.IsDBNull(0))
						roles.Add(CreateRoleFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				// The status is compared against the Error constants in a fixed order, and the
				// first match decides the outcome. For example, Error.Success returns the array at
				// once, and no exception check runs.
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return roles.ToArray();

				if (errorCode == Error.UserByCodeNotFound)					
					throw new UserByCodeNotFoundException(user);
				if (errorCode == Error.AmbiguousUserByCodeFound)
					throw new AmbiguousUserByCodeFoundException(user);
				
				// Any code not matched above is wrapped in PrincipalDbAdapterException, so callers
				// still see the numeric value.
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				// Only SqlException is wrapped here, tagged with the operation name. The domain
				// exceptions thrown inside the try are not SqlExceptions, so they pass through
				// unchanged to the public wrapper.
				throw new DbAdapterException("GetTenantUserRoles", sqlException);
			}
		}

		#endregion

		#region GetTenantGroupRoles

		/// <summary>
		/// Group counterpart of GetTenantUserRoles: the same open, delegate, handle and close
		/// sequence, keyed by group code with no domain.
		/// </summary>
		public IEnumerable<RoleInfo> GetTenantGroupRoles(string group)
		{
			try
			{
				OpenConnection();
				return GetTenantGroupRolesInternal(group);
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
		/// Same flow as GetTenantUserRolesInternal, but against TELRARA_GETALLGROUPROLES. The
		/// group-specific not-found and ambiguous codes map to the group-by-code exceptions.
		/// </summary>
		public IEnumerable<RoleInfo> GetTenantGroupRolesInternal(string group)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETALLGROUPROLES");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> roles = new List<RoleInfo>();
				// Get a reader for all roles
				DbDataReader reader = cmd.ExecuteReader();
				// Add DbRole instance for each role that exists in database.
				while (reader.Read())
				{
					// Rows with a NULL first column are skipped, exactly as in the user variant.
					if (!reader.IsDBNull(0))
						roles.Add(CreateRoleFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return roles.ToArray();

				if (errorCode == Error.GroupByCodeNotFound)
					throw new GroupByCodeNotFoundException(group);
				if (errorCode == Error.AmbiguousGroupByCodeFound)
					throw new AmbiguousGroupByCodeFoundException(group);
                
				// Unrecognised codes surface as PrincipalDbAdapterException with the raw number.
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetTenantGroupRoles", sqlException);
			}
		}

		#endregion

		#region GetTenantRoles

		/// <summary>
		/// Lists roles without any filter argument, using the same wrapper shape.
		/// </summary>
		public IEnumerable<RoleInfo> GetTenantRoles()
		{
			try
			{
				OpenConnection();
				return GetTenantRolesInternal();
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
		/// Runs TELRARA_GETALLROLES and returns the rows whose first column is not NULL. The
		/// outcome rests only on the rows read: an empty result yields an empty array, and only a
		/// SqlException fails the call.
		/// </summary>
		public IEnumerable<RoleInfo> GetTenantRolesInternal()
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETALLROLES");

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> roles = new List<RoleInfo>();
				// Get a reader for all roles
				DbDataReader reader = cmd.ExecuteReader();
				// Add DbRole instance for each role that exists in database.
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						roles.Add(CreateRoleFromReader(reader));
				}

				// ToArray copies the list into a fixed-size array, so callers cannot add to the
				// adapter's working list.
				return roles.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetTenantRoles", sqlException);
			}
		}

		#endregion

		#region GetUser
		/// <summary>
		/// Gets information about the user from Database and fills properties of DbUser object with this information.
		/// </summary>
		public UserInfo GetUser(string domain, string user)
		{
			try
			{
				OpenConnection();
				return GetUserInternal(domain, user);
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
		/// Looks up one user by domain and code. Only the first row is mapped; any further rows are
		/// discarded when the reader is closed. On Error.Success a missing row is still treated as
		/// not found, so callers get either a UserInfo or an exception, never null. For example, a
		/// success code with zero rows gives UserNotFoundException(domain, code), and
		/// Error.AmbiguousUserFound gives AmbiguousUserFoundException.
		/// </summary>
		protected UserInfo GetUserInternal(string domain, string code)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				DbDataReader reader = cmd.ExecuteReader();
				UserInfo found = reader.Read() ? CreateUserFromReader(reader) : null;
				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
				{
					// Covers the case where the procedure reports success but returns no row.
					if (found == null)
						throw new UserNotFoundException(domain, code);

					return found;
				}

				// The explicit not-found code and the empty-success case end in the same exception
				// type.
				if (errorCode == Error.UserNotFound)
					throw new UserNotFoundException(domain, code);
				if (errorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, code);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUser", sqlException);
			}
		}

		/// <summary>
		/// Lists the users of a domain through GetUsersInternal(string).
		/// </summary>
		public IEnumerable<UserInfo> GetUsers(string domain)
		{
			try
			{
				OpenConnection();
				return GetUsersInternal(domain);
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
		/// Runs TELRARA_GETUSERS and returns every row whose first column is not NULL. The result
		/// is just the rows read; only a SqlException turns into an error.
		/// </summary>
		public IEnumerable<UserInfo> GetUsersInternal(string domain)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<UserInfo> users = new List<UserInfo>();
				DbDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						users.Add(CreateUserFromReader(reader));
				}

				return users.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUsers", sqlException);
			}
		}

		/// <summary>
		/// Paged, filtered user search. Because totalCount is an out parameter, GetUsersInternal
		/// must assign it before every normal return. If an exception escapes, the caller never
		/// receives a count.
		/// </summary>
		public IEnumerable<UserInfo> GetUsers(string domain, SearchUsersInfo info, out Int32 totalCount)
		{
			try
			{
				OpenConnection();
				return GetUsersInternal(domain, info, out totalCount);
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
		/// Searches users by the given criteria.
		/// </summary>
		public IEnumerable<UserInfo> GetUsersInternal(string domain, SearchUsersInfo info, out Int32 totalCount)
		{
			// Sends each SearchUsersInfo field as its own parameter, so adding a filter means
			// changing SearchUsersInfo, this list and the procedure together. The count comes from
			// the @v_TotalCount output parameter, separate from the number of rows on this page.
			// For example, if 10 rows come back and the procedure sets @v_TotalCount to 57, the
			// array holds 10 users and totalCount is 57.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_SEARCHUSERS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Login", 255, info.Login);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Status", 255, info.Status);
            // First, Limit, Direction and Order are passed through without any range or value
            // checks here, so their meaning is decided by the procedure.
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_First", info.First);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Limit", info.Limit);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Direction", 255, info.Direction);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Order", 255, info.Order);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, info.Name);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Group", 255, info.Group);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Role", 255, info.Role);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Email", 255, info.Email);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_DateOfBirthFrom", info.DateOfBirthFrom);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_DateOfBirthTo", info.DateOfBirthTo);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Phone", 255, info.Phone);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Skype", 255, info.Skype);
            // Country goes as an integer, unlike the other address fields, which are strings.
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Country", info.Country);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Street", 255, info.Street);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_City", 255, info.City);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_State", 255, info.State);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Zip", 255, info.Zip);
            
            // An Output parameter is filled by an assignment to @v_TotalCount inside the
            // procedure, which is separate from the RETURN status captured by the ReturnValue
            // parameter.
            SqlParameter prmTotalCount = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_TotalCount", SqlDbType.Int, 0, null, ParameterDirection.Output);
		    SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				DbDataReader reader = cmd.ExecuteReader();
			    List<UserInfo> users = new List<UserInfo>();

				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						users.Add(CreateUserFromReader(reader));
				}

				// Output parameters are available only after the reader is closed.
				reader.Close();
                // This is the only assignment to the out parameter, and it comes after the reader
                // is closed so the output value is populated.
                totalCount = ConvertHelper.SafeObjectToInt(prmTotalCount.Value);

				return users.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUsers", sqlException);
			}
		}
        #endregion
		#region GetUserByLogin
		/// <summary>
		/// Gets information about the user from Database and fills properties of DbUser object with this information.
		/// </summary>
		public UserInfo GetUserByLogin(string domain, string login)
		{
			try
			{
				OpenConnection();
				// GetUserByLoginInternal lives further down in its own region. The two
				// preference-by-login methods also reuse it on a single connection.
				return GetUserByLoginInternal(domain, login);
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
		#endregion
		#region GetUserByEmail
		/// <summary>
		/// Gets information about the user from Database and fills properties of DbUser object with this information.
		/// </summary>
		public UserInfo GetUserByEmail(string domain, string email)
		{
			try
			{
				OpenConnection();
				// Delegates to GetUserByEmailInternal, which is defined further down next to
				// GetUserByLoginInternal.
				return GetUserByEmailInternal(domain, email);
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
		#endregion
		#region CreateUser

		/// <summary>
		/// Makes request to database to create new user.
		/// </summary>
		public string CreateUser(string domain, UserInfo user)
		{
			// Checks user for null before any connection is opened, so a bad argument costs no
			// round trip. domain is not checked here.
			ValidationHelper.ValidateNotNullObject(user, "user");
            
			try
			{
				OpenConnection();
				return CreateUserInternal(domain, user);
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
		/// Makes request to database to create new user.
		/// </summary>
		public string CreateUserInternal(string domain, UserInfo user)
		{
			// Creates a user and returns the value already in user.Code; no key is read back from
			// the database. Status is flattened to 0 for Status.Active and 1 for any other value,
			// and IsSystem becomes 1 or 0. For example, an inactive system user sends @v_Status =
			// 1 and @v_IsSystem = 1.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, user.Code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, user.Name);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", user.CreatedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, user.CreatedBy);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", user.ModifiedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy", 255, user.ModifiedBy);
			SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Status", user.Status == Status.Active ? 0 : 1);
			// Profile goes through AddLargeTextParam rather than the 255-size string helper used
			// for the short fields.
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Profile", user.Profile);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Login", 255, user.Login);
            // Source is sent as its underlying enum integer, so renumbering the Source enum
            // changes the values stored.
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Source", (Int32)user.Source);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_IsSystem", user.IsSystem ? 1 : 0);
			// domain is sent a second time as @v_ENVID. CreateRoleInternal instead fills @v_ENVID
			// from a separate environment argument.
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ENVID", 255, domain);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				// ExecuteNonQuery reads no rows, so there is no reader to close before the return
				// value can be read.
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if ( returnedErrorCode == Error.Success)
					return user.Code;

				// Error.UserAlreadyExists becomes UserAlreadyExistsException. Every other
				// non-success code becomes CreateUserException with the code attached.
				if (returnedErrorCode == Error.UserAlreadyExists)
					throw new UserAlreadyExistsException(domain, user.Code);

                throw new CreateUserException("Create user failed", returnedErrorCode);
			}
            catch (SqlException)
            {
                // SqlException is rethrown here without being wrapped in DbAdapterException,
                // unlike in the read methods. The public wrapper and its callers therefore see the
                // provider's own exception.
                throw;
            }
            catch (Exception)
            {
                // This clause also rethrows unchanged, so every exception leaves this method as it
                // was thrown.
                throw;
            }
        }

		#endregion

		#region UpdateUser
		/// <summary>
		/// Makes request to database to update user.
		/// </summary>
		public void UpdateUser(string domain, string code, UserInfo user)
		{
			// code and user are validated before the connection opens; domain is passed on
			// unchecked.
			ValidationHelper.ValidateNotNullString(code, "code");
			ValidationHelper.ValidateNotNullObject(user, "user");

			// Update user
			try
			{
				OpenConnection();
				UpdateUserInternal(domain, code, user);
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
		/// Makes request to database to update user.
		/// </summary>
		public void UpdateUserInternal(string domain, string code, UserInfo user)
		{
			// Sends the same fields as CreateUserInternal except IsSystem and @v_ENVID, so those
			// two values cannot be changed through this path. Status is again 0 for Active and 1
			// for anything else.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, user.Code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, user.Name);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", user.CreatedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, user.CreatedBy);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", user.ModifiedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy", 255, user.ModifiedBy);
			SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Status", user.Status == Status.Active ? 0 : 1);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Profile", user.Profile);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Login", 255, user.Login);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Source", (Int32)user.Source);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.UserNotFound)
					throw new UserNotFoundException(domain, user.Code);
				if (returnedErrorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, user.Code);
				
				// Non-success codes that are not recognised are put into the message. For example,
				// code 7 gives "Update user failed. Error '7'", and the number is also passed to
				// UpdateUserException.
				throw new UpdateUserException(string.Format("Update user failed. Error '{0}'", returnedErrorCode), returnedErrorCode);
			}
            catch (SqlException)
            {
                // SqlException passes through unwrapped, as in CreateUserInternal.
                throw;
            }
		}

		#endregion

		#region DeleteUser
		/// <summary>
		/// Makes request to database to delete user.
		/// </summary>
		public void DeleteUser(string domain, string user)
		{
			// Both strings are validated before connecting, unlike GetUser, which forwards domain
			// and code unchecked.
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Makes request to database to delete user.
		/// </summary>
		public void DeleteUserInternal(string domain, string code)
		{
			// Deletes a user by domain and code. Besides not-found and ambiguous,
			// Error.UserIsInUse is mapped to UserIsInUseException, so the in-use case reaches
			// callers as its own type. Other codes become DeleteUserException with the number in
			// the message.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);


			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.UserNotFound)
					throw new UserNotFoundException(domain, code);
				if (returnedErrorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, code);
				if (returnedErrorCode == Error.UserIsInUse)
					throw new UserIsInUseException(code);
				
				// The message embeds the code. For example, code 5 gives "Delete user failed.
				// Error '5'".
				throw new DeleteUserException(string.Format("Delete user failed. Error '{0}'", returnedErrorCode), returnedErrorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}

		#endregion

		#region PurgeUser
		/// <summary>
		/// Makes request to database to purge user.
		/// </summary>
		public void PurgeUser(string domain, string user)
		{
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Makes request to database to purge user.
		/// </summary>
		public void PurgeUserInternal(string domain, string code)
		{
			// Applies the same checks and code mapping as DeleteUserInternal, against
			// TELRARA_PURGEUSER. On this side the only difference is that unmatched codes become
			// the generic PrincipalDbAdapterException instead of DeleteUserException.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);


			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.UserNotFound)
					throw new UserNotFoundException(domain, code);
				if (returnedErrorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, code);
				if (returnedErrorCode == Error.UserIsInUse)
					throw new UserIsInUseException(code);
				
				throw new PrincipalDbAdapterException(returnedErrorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}

		#endregion

		#region GetUserProfile
		/// <summary>
		/// Gets information about the user from Database and fills properties of DbUser object with this information.
		/// </summary>
		public UserProfileInfo GetUserProfile(string domain, string user)
		{
			try
			{
				OpenConnection();
				// Returns a profile, an empty UserProfileInfo when the user is unknown, or throws;
				// see GetUserProfileInternal.
				return GetUserProfileInternal(domain, user);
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
        /// Gets preferences of the user with the given login.
        /// </summary>
        public UserPreferenceInfo GetUserPreferenceByLogin(string domain, string login)
        {
            try
            {
                OpenConnection();
                // Two procedures run on the same open connection. The login is resolved to a user
                // first, and that user's Code keys the preference lookup. If the login is unknown,
                // GetUserByLoginInternal throws UserNotFoundForLoginException and the preference
                // query never runs.
                UserInfo user = GetUserByLoginInternal(domain, login);
                return GetUserPreferenceInternal(domain, user.Code);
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
		/// Unlike GetUserInternal, an unknown user is not an error here: Error.UserNotFound returns
		/// a new, empty UserProfileInfo. Error.AmbiguousUserFound throws. Any other code falls
		/// through to the row check, where a mapped row is returned and a missing row raises
		/// UserProfileNotFoundException. For example, success with no row gives
		/// UserProfileNotFoundException, while UserNotFound with no row gives an empty profile.
		/// </summary>
		protected UserProfileInfo GetUserProfileInternal(string domain, string code)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERPROFILE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

			try
			{
				DbDataReader reader = cmd.ExecuteReader();
				UserProfileInfo profile = reader.Read() ? CreateUserProfileFromReader(reader) : null;
				// Return value is available only after the reader is closed.
				reader.Close();

			    // The return value is converted separately for each of the two comparisons, but
			    // both conversions read the same parameter value.
			    if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.UserNotFound)
                    return new UserProfileInfo();

			    if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.AmbiguousUserFound)
			        throw new AmbiguousUserFoundException(domain, code);
                    
			    // Reached only for codes other than UserNotFound and AmbiguousUserFound, so the
			    // outcome then depends on whether a row was read.
			    if (profile == null)
					throw new UserProfileNotFoundException(domain, code);
				
				return profile;
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUserProfileInternal", sqlException);
			}
		}

        /// <summary>
        /// Mirrors GetUserProfileInternal for preferences. An unknown user gives an empty
        /// UserPreferenceInfo, an ambiguous user throws, and a missing row raises
        /// UserProfileNotFoundException.
        /// </summary>
        protected UserPreferenceInfo GetUserPreferenceInternal(string domain, string code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERPREFERENCE");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

            SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                DbDataReader reader = cmd.ExecuteReader();
                // The inner try/finally closes the reader even if CreateUserPreferenceFromReader
                // throws. The Close in the body is still needed so the return value can be read
                // before the checks.
                try
                {
                    UserPreferenceInfo preference = reader.Read() ? CreateUserPreferenceFromReader(reader) : null;
                    // Return value is available only after the reader is closed.
                    reader.Close();

                    if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.UserNotFound)
                        return new UserPreferenceInfo();

                    if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.AmbiguousUserFound)
                        throw new AmbiguousUserFoundException(domain, code);

                    if (preference == null)
                        throw new UserProfileNotFoundException(domain, code);

                    return preference;
                }
                finally
                {
                    // Closing a data reader that is already closed has no effect, so on the normal
                    // path this second Close changes nothing.
                    reader.Close();
                }
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException("GetUserPreferenceInternal", sqlException);
            }
        }
		#endregion

		#region UpdateUserProfile
		/// <summary>
		/// Makes request to database to update user profile.
		/// </summary>
		public void UpdateUserProfile(string domain, string user, UserProfileInfo info)
		{
			// Both arguments are checked before any connection is opened; domain is passed on
			// unchecked.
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Makes request to database to update user photo.
		/// </summary>
		public void UpdateUserPhoto(string domain, string user, UserProfileInfo info)
        {
            // Uses the same argument checks as UpdateUserProfile, but only the photo procedure
            // runs.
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
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Resolves the login to a user code on the open connection, then updates preferences for
        /// that code. An unknown login stops at UserNotFoundForLoginException before any update is
        /// sent.
        /// </summary>
        public void UpdateUserPreferenceByLogin(string domain, string login, UserPreferenceInfo info)
        {
            ValidationHelper.ValidateNotNullString(login, "login");
            ValidationHelper.ValidateNotNullObject(info, "info");

            try
            {
                OpenConnection();
                UserInfo user = GetUserByLoginInternal(domain, login);
                UpdateUserPreferenceInternal(domain, user.Code, info);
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
        /// Makes request to database to update user profile.
        /// </summary>
        /// <param name="code">Code of user.</param>
        public void UpdateUserProfileInternal(string domain, string code, UserProfileInfo info)
		{
			// Writes the profile fields, keyed by domain and the code argument. Country, Locale,
			// Language and Timezone go through AddIntParam, and the rest are 255-size strings.
			// Photo is not sent here; it has its own path in UpdateUserPhotoInternal.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_UPDATEUSERPROFILE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_FIRSTNAME", 255, info.FirstName);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LASTNAME", 255, info.LastName);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_EMAIL", 255, info.Email);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_FAX", 255, info.Fax);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PHONE", 255, info.Phone);

			// Birthday arrives as text. A null or empty BirthdayText sends a NULL date; otherwise
			// SafeStringToDateTime converts the text. For example, "" leaves birthday as null.
			DateTime? birthday = null;
			if (!string.IsNullOrEmpty(info.BirthdayText))
				birthday = ConvertHelper.SafeStringToDateTime(info.BirthdayText);

			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_BIRTHDAY", birthday);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_TITLE", 255, info.Title);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_POSITION", 255, info.Position);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_STREET", 255, info.Street);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CITY", 255, info.City);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_STATE", 255, info.State);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_COUNTRY", info.Country);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_LOCALE", info.Locale);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_LANGUAGE", info.Language);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_TIMEZONE", info.Timezone);
            
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_SKYPEID", 255, info.SkypeId);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CUSTOMUSERID", 255, info.CustomUserId);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_SUPERVISOR", 255, info.Supervisor);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ZIP", 255, info.Zip);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CELLPHONE", 255, info.CellPhone);

			SqlParameter prmError = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();

				int errorCode = ConvertHelper.SafeObjectToInt(prmError.Value);
				if (errorCode == Error.Success)
					return;

				// -1004 is the only specific code recognised here. It raises UserNotFoundException
				// built with info.Code, and any other non-success code becomes
				// PrincipalDbAdapterException.
				if (errorCode == -1004)
					throw new UserNotFoundException(domain, info.Code);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("UpdateUserProfile", sqlException);
			}
		}

        /// <summary>
        /// Makes request to database to update user photo.
        /// </summary>
        /// <param name="code">Code of user.</param>
        public void UpdateUserPhotoInternal(string domain, string code, UserProfileInfo info)
        {
            // Updates only the photo value, sent as a 255-size string, for the domain and code
            // arguments. The literal codes 1004, 1005 and 1006 map to UserNotFoundException,
            // AmbiguousUserFoundException and UserProfileAlreadyExistsException, each built with
            // info.Code. Other non-success codes become PrincipalDbAdapterException.
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_UPDATEUSERPHOTO");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PHOTO", 255, info.Photo);

            SqlParameter prmError = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(prmError.Value);
                if (errorCode == Error.Success)
                    return;

                if (errorCode == 1004)
                    throw new UserNotFoundException(domain, info.Code);
                if (errorCode == 1005)
                    throw new AmbiguousUserFoundException(domain, info.Code);
                if (errorCode == 1006)
                    throw new UserProfileAlreadyExistsException(domain, info.Code);
                
                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException("UpdateUserProfile", sqlException);
            }
        }


        /// <summary>
        /// Sends only Locale, Language and Timezone for the given user code. The literal codes
        /// 1004, 1005 and 1006 map to not-found, ambiguous and
        /// UserPreferenceAlreadyExistsException, all built from the code argument. Any other
        /// non-success code becomes PrincipalDbAdapterException.
        /// </summary>
        public void UpdateUserPreferenceInternal(string domain, string code, UserPreferenceInfo info)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_UPDATEUSERPREFERENCE");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_LOCALE", info.Locale);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_LANGUAGE", info.Language);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_TIMEZONE", info.Timezone);

            SqlParameter prmError = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(prmError.Value);
                if (errorCode == Error.Success)
                    return;

                if (errorCode == 1004)
                    throw new UserNotFoundException(domain, code);
                if (errorCode == 1005)
                    throw new AmbiguousUserFoundException(domain, code);
                if (errorCode == 1006)
                    throw new UserPreferenceAlreadyExistsException(domain, code);

                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException("UpdateUserPreference", sqlException);
            }
        }
		#endregion

		#region GetGroup
		/// <summary>
		/// Gets information about the groups from Database and fills properties of DbGroup object with this information.
		/// </summary>
		public GroupInfo GetGroup(string domain, string group)
		{
			try
			{
				OpenConnection();
				// Delegates to GetGroupInternal, which returns a group or throws but never returns
				// null.
				return GetGroupInternal(domain, group);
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
		/// Gets information about the groups from Database and fills properties of DbGroup object with this information.
		/// </summary>
		public GroupInfo GetGroupInternal(string domain, string group)
		{
			// Group counterpart of GetUserInternal. Only the first row is mapped, success without
			// a row still raises GroupNotFoundException, and the not-found and ambiguous codes map
			// to the group exceptions.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				// Get a reader for all groups
				DbDataReader reader = cmd.ExecuteReader();
				GroupInfo found = reader.Read() ? CreateGroupFromReader(reader) : null;
				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
				{
					// Covers a success status that came with no row.
					if (found == null)
						throw new GroupNotFoundException(domain, group);

					return found;
				}

				if (errorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetGroup", sqlException);
			}
		}
		/// <summary>
		/// Gets information about the groups from Database and fills properties of DbGroup object with this information.
		/// </summary>
		public IEnumerable<GroupInfo> GetGroups(string domain)
		{
			try
			{
				OpenConnection();
				return GetGroupsInternal(domain);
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
		/// Gets information about the groups from Database and fills properties of DbGroup object with this information.
		/// </summary>
		public IEnumerable<GroupInfo> GetGroupsInternal(string domain)
		{
			// Lists a domain's groups. The result is the rows whose first column is not NULL, and
			// only a SqlException turns into an error.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETGROUPS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<GroupInfo> groups = new List<GroupInfo>();
				DbDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						groups.Add(CreateGroupFromReader(reader));
				}

				return groups.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetGroups", sqlException);
			}
		}
		
		/// <summary>
		/// Paged group search with the same out-parameter rule as the user search: totalCount is
		/// set only on a normal return.
		/// </summary>
		public IEnumerable<GroupInfo> GetGroups(string domain, SearchGroupsInfo info, out Int32 totalCount)
		{
			try
			{
				OpenConnection();
				return GetGroupsInternal(domain, info, out totalCount);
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
		/// Searches groups by the given criteria.
		/// </summary>
		public IEnumerable<GroupInfo> GetGroupsInternal(string domain, SearchGroupsInfo info, out Int32 totalCount)
		{
			// Name and Description filters, paging and ordering are passed through without checks.
			// totalCount comes from @v_TotalCount once the reader is closed. For example, 3 rows
			// returned with @v_TotalCount set to 40 gives a three-item array and totalCount 40.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_SEARCHGROUPS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, info.Name);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Description", 255, info.Description);
			SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_First", info.First);
			SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Limit", info.Limit);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Direction", 255, info.Direction);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Order", 255, info.Order);

			SqlParameter prmTotalCount = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_TotalCount", SqlDbType.Int, 0, null, ParameterDirection.Output);
			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
                List<GroupInfo> groups = new List<GroupInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						groups.Add(CreateGroupFromReader(reader));
				}

				// Output parameters are available only after the reader is closed.
				reader.Close();
				// Sole assignment of the out parameter, placed after reader.Close so the output
				// value is populated.
				totalCount = ConvertHelper.SafeObjectToInt(prmTotalCount.Value);

				return groups.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetGroups", sqlException);
			}
		}

		/// <summary>
		/// Creates instance of Group class and fills it with information that is get from reader (or database).
		/// </summary>
		/// <param name="reader">Reading frame that stores information about the group.</param>
		/// <returns>Instance of Group class that contains all information about the group.</returns>
		protected static GroupInfo CreateGroupFromReader(DbDataReader reader)
		{
			// Reads columns by name, so the result set must contain all ten listed columns; a
			// missing name makes the reader's indexer throw. The AccessSubjectCode column fills
			// AccessSubjectId. Source is converted through SafeIntToEnum with Source.Automatic
			// passed as the default.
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
			                  		Source = ConvertHelper.SafeIntToEnum(ConvertHelper.SafeObjectToInt(reader["Source"]), Source.Automatic),
			                  		Name = ConvertHelper.SafeObjectToString(reader["Name"])
			                  	};

		    // The text forms are set only when a date is present, so a NULL date leaves
		    // CreatedDateText and ModifiedDateText untouched. "d" is the .NET short date format
		    // specifier.
		    if (group.CreatedDate.HasValue)
                group.CreatedDateText = ConvertHelper.SafeDateTimeToString(group.CreatedDate.Value, "d");
            if (group.ModifiedDate.HasValue)
                group.ModifiedDateText = ConvertHelper.SafeDateTimeToString(group.ModifiedDate.Value, "d");

			return group;
		}
		#endregion
		#region CreateGroup
		/// <summary>
		/// Makes request to database to create new group.
		/// </summary>
		public string CreateGroup(string domain, GroupInfo group)
		{
			// Only group is validated; domain goes through unchecked.
			ValidationHelper.ValidateNotNullObject(group, "group");

			try
			{
				OpenConnection();
				return CreateGroupInternal(domain, group);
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
		/// Makes request to database to create new group.
		/// </summary>
		public string CreateGroupInternal(string domain, GroupInfo group)
		{
			// Creates a group and returns group.Code on success. Description and Profile use the
			// large-text helper, Source is sent as its enum integer, and domain is repeated as
			// @v_ENVID, as in CreateUserInternal. Error.GroupAlreadyExists becomes
			// GroupAlreadyExistsException; other codes become CreateGroupException.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group.Code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, group.Name);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", group.CreatedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, group.CreatedBy);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", group.ModifiedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy", 255, group.ModifiedBy);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Description", group.Description);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Profile", group.Profile);
			SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Source", (Int32)group.Source);

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ENVID", 255, domain);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return group.Code;

				if (returnedErrorCode == Error.GroupAlreadyExists)
					throw new GroupAlreadyExistsException(domain, group.Code);

				throw new CreateGroupException("Create group failed", returnedErrorCode);
			}
            catch (SqlException)
            {
                // Both catch clauses rethrow unchanged, so a SqlException reaches the wrapper
                // without being wrapped.
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

		#endregion

		#region UpdateGroup
		/// <summary>
		/// Makes request to database to update group.
		/// </summary>
		public void UpdateGroup(string domain, string group, GroupInfo info)
		{
			ValidationHelper.ValidateNotNullObject(group, "group");

			// Update group
			try
			{
				OpenConnection();
				UpdateGroupInternal(domain, group, info);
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
		/// Makes request to database to update group.
		/// </summary>
		public void UpdateGroupInternal(string domain, string code, GroupInfo group)
		{
			// Sends the same fields as CreateGroupInternal except @v_ENVID. The not-found and
			// ambiguous codes raise group exceptions built with group.Code. Other failures raise
			// UpdateGroupException with the number in its message; for example, code 12 gives
			// "Update group failed. Error '12'".
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group.Code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, group.Name);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", group.CreatedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, group.CreatedBy);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", group.ModifiedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy", 255, group.ModifiedBy);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Description", group.Description);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Profile", group.Profile);
			SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Source", (Int32)group.Source);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group.Code);
				if (returnedErrorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group.Code);
				
				throw new UpdateGroupException(string.Format("Update group failed. Error '{0}'", returnedErrorCode), returnedErrorCode);
			}
            catch (SqlException)
            {
                throw;
            }
		}
		#endregion

		#region DeleteGroup
		/// <summary>
		/// Makes request to database to delete group.
		/// </summary>
		public void DeleteGroup(string domain, string group)
		{
			// Both strings are validated before the connection opens.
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Makes request to database to delete group.
		/// </summary>
		public void DeleteGroupInternal(string domain, string code)
		{
			// Same mapping as DeleteUserInternal, applied to groups. Not-found and ambiguous raise
			// their exceptions, Error.GroupIsInUse raises GroupIsInUseException, and anything else
			// raises DeleteGroupException with the number in its message.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);


			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, code);
				if (returnedErrorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, code);
				if (returnedErrorCode == Error.GroupIsInUse)
					throw new GroupIsInUseException(code);
				
				throw new DeleteGroupException(string.Format("Delete group failed. Error '{0}'", returnedErrorCode), returnedErrorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}
		#endregion
		#region PurgeGroup
		/// <summary>
		/// Makes request to database to purge group.
		/// </summary>
		public void PurgeGroup(string domain, string group)
		{
			// Same argument checks as DeleteGroup.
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Makes request to database to purge group.
		/// </summary>
		public void PurgeGroupInternal(string domain, string code)
		{
			// Same checks as DeleteGroupInternal against TELRARA_PURGEGROUP. Only unmatched codes
			// differ, becoming PrincipalDbAdapterException.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);


			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, code);
				if (returnedErrorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, code);
				if (returnedErrorCode == Error.GroupIsInUse)
					throw new GroupIsInUseException(code);
				
				throw new PrincipalDbAdapterException(returnedErrorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}
		#endregion

		#region Dependencies and Hierarchies
		/// <summary>
		/// Returns all subordinates including self
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="group"></param>
		/// <returns></returns>
		public IEnumerable<GroupInfo> GetGroupDescendants(string domain, string group)
		{
			// Both codes are checked before the connection opens; the Internal method does no
			// checks of its own.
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Returns the groups listed by TELRARA_GETGROUPDESCENDANTS for one starting group. The
		/// collected rows are kept only when the status is Error.Success. Not-found and ambiguous
		/// codes for the starting group raise their exceptions, and any other code raises
		/// PrincipalDbAdapterException.
		/// </summary>
		public IEnumerable<GroupInfo> GetGroupDescendantsInternal(string domain, string group)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GETGROUPDESCENDANTS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<GroupInfo> groups = new List<GroupInfo>();
				// Get a reader for all groups
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						groups.Add(CreateGroupFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return groups.ToArray();

				if (errorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetGroupDescendants", sqlException);
			}
		}

		/// <summary>
		/// Validates all three codes and then adds the link. The code returned by the Internal
		/// method is discarded.
		/// </summary>
		public void AddGroupDependency(string domain, string sourceGroup, string targetGroup)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(sourceGroup, "sourceGroup");
			ValidationHelper.ValidateNotNullString(targetGroup, "targetGroup");

			try
			{
				OpenConnection();
				AddGroupDependencyInternal(domain, sourceGroup, targetGroup);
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
		/// Links sourceGroup to targetGroup and returns targetGroup on success. Separate status
		/// codes tell which end failed: Error.GroupNotFound and Error.AmbiguousGroupFound name
		/// sourceGroup, and the ...Target variants name targetGroup. Error.AlreadyExists becomes
		/// GroupDependencyAlreadyExistsException carrying both codes.
		/// </summary>
		public string AddGroupDependencyInternal(string domain, string sourceGroup, string targetGroup)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_ADDGROUPDEPENDENCY");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_SourceGroup", 255, sourceGroup);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_TargetGroup", 255, targetGroup);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return targetGroup;

				if (returnedErrorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, sourceGroup);
				if (returnedErrorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, sourceGroup);

				// From here on, the exceptions carry targetGroup instead of sourceGroup.
				if (returnedErrorCode == Error.GroupNotFoundTarget)
					throw new GroupNotFoundException(domain, targetGroup);
				if (returnedErrorCode == Error.AmbiguousGroupFoundTarget)
					throw new AmbiguousGroupFoundException(domain, targetGroup);

                if (returnedErrorCode == Error.AlreadyExists)
				    throw new GroupDependencyAlreadyExistsException(domain, sourceGroup, targetGroup);


			    throw new PrincipalDbAdapterException(returnedErrorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("AddGroupDependency", sqlException);
			}
		}

		/// <summary>
		/// Same three checks as AddGroupDependency; the Internal method's return value is discarded
		/// here too.
		/// </summary>
		public void RemoveGroupDependency(string domain, string sourceGroup, string targetGroup)
		{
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Uses the same source/target split as AddGroupDependencyInternal and returns targetGroup
		/// on success. The last specific check raises GroupDependencyNotFoundException with both
		/// codes, and anything else becomes PrincipalDbAdapterException.
		/// </summary>
		public string RemoveGroupDependencyInternal(string domain, string sourceGroup, string targetGroup)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REMOVEGROUPDEPENDENCY");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_SourceGroup", 255, sourceGroup);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_TargetGroup", 255, targetGroup);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return targetGroup;

				if (returnedErrorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, sourceGroup);
				if (returnedErrorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, sourceGroup);
                
				if (returnedErrorCode == Error.GroupNotFoundTarget)
					throw new GroupNotFoundException(domain, targetGroup);
				if (returnedErrorCode == Error.AmbiguousGroupFoundTarget)
					throw new AmbiguousGroupFoundException(domain, targetGroup);
                    
                if (returnedErrorCode == Error.AlreadyExists)
                    throw new GroupDependencyNotFoundException(domain, sourceGroup, targetGroup);
                
                throw new PrincipalDbAdapterException(returnedErrorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("RemoveGroupDependency", sqlException);
			}
		}
		#endregion

		#region GetRole
		/// <summary>
		/// Gets information about the role from Database.
		/// </summary>
		public RoleInfo GetRole(string domain, string role)
		{
			try
			{
				OpenConnection();
				return GetRoleInternal(domain, role);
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
		/// Gets information about the role from Database.
		/// </summary>
		public RoleInfo GetRoleInternal(string domain, string role)
		{
			// Role counterpart of GetUserInternal. Only the first row is mapped, success without a
			// row still raises RoleNotFoundException, and the role codes map to the role
			// exceptions.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETROLE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				DbDataReader reader = cmd.ExecuteReader();
				RoleInfo found = reader.Read() ? CreateRoleFromReader(reader) : null;
				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
				{
					if (found == null)
						throw new RoleNotFoundException(domain, role);

					return found;
				}

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetRole", sqlException);
			}
		}

		
		/// <summary>
		/// Lists a domain's roles through GetRolesInternal(string).
		/// </summary>
		public IEnumerable<RoleInfo> GetRoles(string domain)
		{
			try
			{
				OpenConnection();
				return GetRolesInternal(domain);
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
		/// Gets information about the roles from Database.
		/// </summary>
		public IEnumerable<RoleInfo> GetRolesInternal(string domain)
		{
			// Returns the rows whose first column is not NULL. Only a SqlException turns into an
			// error.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETROLES");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> role = new List<RoleInfo>();
				DbDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						role.Add(CreateRoleFromReader(reader));
				}

				return role.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetRoles", sqlException);
			}
		}

        /// <summary>
        /// Paged role search; totalCount is set only when GetRolesInternal returns normally.
        /// </summary>
        public IEnumerable<RoleInfo> GetRoles(string domain, SearchRolesInfo info, out Int32 totalCount)
        {
			try
			{
				OpenConnection();
				return GetRolesInternal(domain, info, out totalCount);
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

		public IEnumerable<RoleInfo> GetRolesInternal(string domain, SearchRolesInfo info, out Int32 totalCount)
		{
			// Same filter and paging shape as the group search. totalCount is read from
			// @v_TotalCount after the reader closes, independent of how many roles the array
			// holds.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_SEARCHROLES");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, info.Name);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Description", 255, info.Description);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_First", info.First);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_Limit", info.Limit);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Direction", 255, info.Direction);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Order", 255, info.Order);
            
            SqlParameter prmTotalCount = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_TotalCount", SqlDbType.Int, 0, null, ParameterDirection.Output);
			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> role = new List<RoleInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						role.Add(CreateRoleFromReader(reader));
				}

				// Output parameters are available only after the reader is closed.
				reader.Close();
                totalCount = ConvertHelper.SafeObjectToInt(prmTotalCount.Value);

				return role.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetRoles", sqlException);
			}
		}

		/// <summary>
		/// Creates instance of Role class and fills it with information that is get from reader (or database).
		/// </summary>
		/// <param name="reader">Reading frame that stores information about the role.</param>
		/// <returns>Instance of Role class that contains all information about the role.</returns>
		protected static RoleInfo CreateRoleFromReader(DbDataReader reader)
		{
			// Uses the same columns as CreateGroupFromReader minus Source, so the result set must
			// carry all nine named columns. The short-date text is filled only for dates that are
			// present.
			RoleInfo q = new RoleInfo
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

			if (q.CreatedDate.HasValue)
				q.CreatedDateText = ConvertHelper.SafeDateTimeToString(q.CreatedDate.Value, "d");
			if (q.ModifiedDate.HasValue)
				q.ModifiedDateText = ConvertHelper.SafeDateTimeToString(q.ModifiedDate.Value, "d");

			return q;
		}
		#endregion
		#region CreateRole
		/// <summary>
		/// Makes request to database to create new role.
		/// </summary>
		public string CreateRole(string domain, string environment, RoleInfo info)
		{
		    // domain and info are validated; environment is not checked and is forwarded as given.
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
				throw;
			}
			finally
			{
				CloseConnection();
			}
		}

		/// <summary>
		/// Makes request to database to create new role.
		/// </summary>
		public string CreateRoleInternal(string domain, string environment, RoleInfo info)
		{
			// Creates a role and returns info.Code. Unlike the user and group creators, @v_ENVID
			// comes from the environment argument, and LocalCode is sent as @v_LOCALCODE. A
			// SqlException is wrapped in DbAdapterException here, whereas CreateUserInternal and
			// CreateGroupInternal let it through unwrapped.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEROLE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, info.Code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, info.Name);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", info.CreatedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, info.CreatedBy);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", info.ModifiedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy", 255, info.ModifiedBy);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Description", info.Description);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Profile", info.Profile);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LOCALCODE", 255, info.LocalCode);

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ENVID", 255, environment);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();

				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return info.Code;

				if (returnedErrorCode == Error.RoleAlreadyExists)
					throw new RoleAlreadyExistsException(domain, info.Code);

				throw new CreateRoleException("Create role failed", returnedErrorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("CreateRole", sqlException);
			}
		}

		#endregion
		#region UpdateRole
		/// <summary>
		/// Makes request to database to update role.
		/// </summary>
		public void UpdateRole(string domain, string role, RoleInfo info)
		{
			// Only info is validated; domain and role pass through.
			ValidationHelper.ValidateNotNullObject(info, "info");

			// Update role
			try
			{
				OpenConnection();
				UpdateRoleInternal(domain, role, info);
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
		/// Makes request to database to update role.
		/// </summary>
		public void UpdateRoleInternal(string domain, string code, RoleInfo info)
		{
			// Sends the create fields except LocalCode and @v_ENVID. The not-found and ambiguous
			// codes raise role exceptions built with info.Code. Other codes raise
			// UpdateRoleException with the number in its message.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEROLE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, info.Code);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, info.Name);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", info.CreatedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, info.CreatedBy);
			SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", info.ModifiedDate);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy", 255, info.ModifiedBy);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Description", info.Description);
			SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Profile", info.Profile);

			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, info.Code);
				if (returnedErrorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, info.Code);
				
				throw new UpdateRoleException(string.Format("Update role failed. Error '{0}'", returnedErrorCode), returnedErrorCode);
			}
            catch (SqlException)
            {
                throw;
            }
		}
		#endregion
		#region DeleteRole
		/// <summary>
		/// Makes request to database to delete role.
		/// </summary>
		public void DeleteRole(string domain, string role)
		{
			// Both strings are validated before the connection opens.
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(role, "role");

			// Delete role
			try
			{
				OpenConnection();
				DeleteRoleInternal(domain, role);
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
		/// Makes request to database to delete role.
		/// </summary>
		public void DeleteRoleInternal(string domain, string code)
		{
			// Deletes a role. Not-found and ambiguous raise their exceptions, Error.RoleIsInUse
			// raises RoleIsInUseException, and anything else raises DeleteRoleException with the
			// number in its message. A SqlException passes through unwrapped.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEROLE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);


			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, code);
				if (returnedErrorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, code);
				if (returnedErrorCode == Error.RoleIsInUse)
					throw new RoleIsInUseException(code);
				
				throw new DeleteRoleException(string.Format("Delete role failed. Error '{0}'", returnedErrorCode), returnedErrorCode);
			}
            catch (SqlException)
            {
                throw;
            }
		}
		#endregion
		#region PurgeRole
		/// <summary>
		/// Makes request to database to purge role.
		/// </summary>
		public void PurgeRole(string domain, string role)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(role, "role");

			// Purge role
			try
			{
				OpenConnection();
				PurgeRoleInternal(domain, role);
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
		/// Makes request to database to purge role.
		/// </summary>
		public void PurgeRoleInternal(string domain, string code)
		{
			// Same checks as DeleteRoleInternal against TELRARA_PURGEROLE; unmatched codes become
			// PrincipalDbAdapterException.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_PURGEROLE");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);


			SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
				if (returnedErrorCode == Error.Success)
					return;

				if (returnedErrorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, code);
				if (returnedErrorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, code);
				if (returnedErrorCode == Error.RoleIsInUse)
					throw new RoleIsInUseException(code);
				
				throw new PrincipalDbAdapterException(returnedErrorCode);
			}
            catch (SqlException)
            {
                throw;
            }
		}
		#endregion

		#region Access Control
		/// <summary>
		/// Grants the group to the user.
		/// </summary>
		public void GrantGroupToUser(string domain, string user, string group)
		{
			try
			{
				OpenConnection();
				// No argument checks run before this call; the procedure's status code covers
				// unknown codes.
				GrantGroupToUserInternal(domain, user, group);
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

		public void GrantGroupToUserInternal(string domain, string user, string group)
		{
			// Adds a user to a group. Group problems come back as the named Error constants. User
			// problems come back as the literal codes 11020 and 11021, mapped to
			// UserNotFoundException and AmbiguousUserFoundException. Anything else becomes
			// PrincipalDbAdapterException, and a SqlException passes through unwrapped.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GRANTGROUPTOUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USER", 255, user);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_GROUP", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return;

				if (errorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group);
				if (errorCode == 11020)
					throw new UserNotFoundException(domain, user);
				if (errorCode == 11021)
					throw new AmbiguousUserFoundException(domain, user);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}

		/// <summary>
		/// Revokes the group from the user.
		/// </summary>
		public void RevokeGroupFromUser(string domain, string user, string group)
		{
			try
			{
				OpenConnection();
				RevokeGroupFromUserInternal(domain, user, group);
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

		public void RevokeGroupFromUserInternal(string domain, string user, string group)
		{
			// Uses the same parameters and code mapping as GrantGroupToUserInternal, against
			// TELRARA_REVOKEGROUPFROMUSER.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REVOKEGROUPFROMUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USER", 255, user);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_GROUP", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return;

				if (errorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group);
				if (errorCode == 11020)
					throw new UserNotFoundException(domain, user);
				if (errorCode == 11021)
					throw new AmbiguousUserFoundException(domain, user);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}


		/// <summary>
		/// Same wrapper shape as the group grants; the role is granted directly to the user.
		/// </summary>
		public void GrantRoleToUser(string domain, string user, string role)
		{
			try
			{
				OpenConnection();
				GrantRoleToUserInternal(domain, user, role);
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

		public void GrantRoleToUserInternal(string domain, string user, string role)
		{
			// Grants a role to a user. Role problems use the named role constants, and the
			// literals 11020 and 11021 map to the user not-found and ambiguous exceptions, as in
			// the group grants.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GRANTROLETOUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USER", 255, user);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ROLE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return;

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
				if (errorCode == 11020)
					throw new UserNotFoundException(domain, user);
				if (errorCode == 11021)
					throw new AmbiguousUserFoundException(domain, user);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}

		/// <summary>
		/// Wrapper for RevokeRoleFromUserInternal.
		/// </summary>
		public void RevokeRoleFromUser(string domain, string user, string role)
		{
			try
			{
				OpenConnection();
				RevokeRoleFromUserInternal(domain, user, role);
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

		public void RevokeRoleFromUserInternal(string domain, string user, string role)
		{
			// Revokes a role from a user with the same code mapping as GrantRoleToUserInternal.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REVOKEROLEFROMUSER");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USER", 255, user);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ROLE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return;

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
				if (errorCode == 11020)
					throw new UserNotFoundException(domain, user);
				if (errorCode == 11021)
					throw new AmbiguousUserFoundException(domain, user);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}

		/// <summary>
		/// Grants the role to the group.
		/// </summary>
		public void GrantRoleToGroup(string domain, string group, string role)
		{
			try
			{
				OpenConnection();
				GrantRoleToGroupInternal(domain, group, role);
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

		public void GrantRoleToGroupInternal(string domain, string group, string role)
		{
			// Grants a role to a group. In this method and its revoke partner, the literals 11020
			// and 11021 map to GroupNotFoundException and AmbiguousGroupFoundException, not to
			// user exceptions. The role errors use the named constants.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_GRANTROLETOGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_GROUP", 255, group);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ROLE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return;

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
				if (errorCode == 11020)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == 11021)
					throw new AmbiguousGroupFoundException(domain, group);

				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}

		/// <summary>
		/// Revokes the role from the group.
		/// </summary>
		public void RevokeRoleFromGroup(string domain, string group, string role)
		{
			try
			{
				OpenConnection();
				RevokeRoleFromGroupInternal(domain, group, role);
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

		public void RevokeRoleFromGroupInternal(string domain, string group, string role)
		{
			// Uses the same mapping as GrantRoleToGroupInternal, against
			// TELRARA_REVOKEROLEFROMGROUP.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REVOKEROLEFROMGROUP");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_GROUP", 255, group);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ROLE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				cmd.ExecuteNonQuery();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return;

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
				if (errorCode == 11020)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == 11021)
					throw new AmbiguousGroupFoundException(domain, group);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException)
			{
				throw;
			}
		}


		#endregion

		#region Enumerations

		/// <summary>
		/// Gets user roles from DB.
		/// </summary>
		/// <param name="domain">Domain name.</param>
		public IEnumerable<RoleInfo> GetUserRoles(string domain, string user)
		{
			try
			{
				OpenConnection();
				return GetUserRolesInternal(domain, user);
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
		/// Gets user roles from DB.
		/// </summary>
		public IEnumerable<RoleInfo> GetUserRolesInternal(string domain, string user)
		{
			// Returns the roles of one user in a domain, using TELRARA_GETUSERROLES rather than
			// the domain-less procedure behind GetTenantUserRolesInternal. The rows are returned
			// only on Error.Success. User not-found and ambiguous codes raise their exceptions,
			// and other codes raise PrincipalDbAdapterException.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERROLES");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, user);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> role = new List<RoleInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						role.Add(CreateRoleFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return role.ToArray();

				if (errorCode == Error.UserNotFound)
					throw new UserNotFoundException(domain, user);
				if (errorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, user);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUserRoles", sqlException);
			}
		}

		/// <summary>
		/// Gets group roles from DB.
		/// </summary>
		/// <param name="domain">Domain name.</param>
		public IEnumerable<RoleInfo> GetGroupRoles(string domain, string group)
		{
			try
			{
				OpenConnection();
				return GetGroupRolesInternal(domain, group);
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
		/// Gets group roles from DB.
		/// </summary>
		public IEnumerable<RoleInfo> GetGroupRolesInternal(string domain, string group)
		{
			// Lists the roles granted to one group. The rows are returned only on Error.Success,
			// and the group not-found and ambiguous codes raise their exceptions.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETGROUPROLES");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<RoleInfo> role = new List<RoleInfo>();
				// Get a reader for all roles
				DbDataReader reader = cmd.ExecuteReader();
				// Add DbRole instance for each role that exists in database.
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						role.Add(CreateRoleFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return role.ToArray();

				if (errorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetGroupRoles", sqlException);
			}
		}

		/// <summary>
		/// Gets user membership from DB.
		/// </summary>
		/// <param name="domain">Domain name.</param>
		public IEnumerable<GroupInfo> GetUserGroups(string domain, string user)
		{
			try
			{
				OpenConnection();
				return GetUserGroupsInternal(domain, user);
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
		/// Gets user membership from DB.
		/// </summary>
		public IEnumerable<GroupInfo> GetUserGroupsInternal(string domain, string user)
		{
			// Lists the groups a user belongs to, mapped through CreateGroupFromReader, so each
			// row needs that mapper's ten columns. The rows are kept only on Error.Success.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERGROUPS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, user);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<GroupInfo> groups = new List<GroupInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						groups.Add(CreateGroupFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return groups.ToArray();

				if (errorCode == Error.UserNotFound)
					throw new UserNotFoundException(domain, user);
				if (errorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, user);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUserGroups", sqlException);
			}
		}

		/// <summary>
		/// Gets group membership from DB.
		/// </summary>
		/// <param name="domain">Domain name.</param>
		public IEnumerable<UserInfo> GetGroupUsers(string domain, string group)
		{
			try
			{
				OpenConnection();
				return GetGroupUsersInternal(domain, group);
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
		/// Gets group membership from DB.
		/// </summary>
		public IEnumerable<UserInfo> GetGroupUsersInternal(string domain, string group)
		{
			// Lists a group's users through CreateUserFromReader, whose Status, FirstName and
			// LastName columns are optional. The group not-found and ambiguous codes raise their
			// exceptions.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETGROUPUSERS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, group);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<UserInfo> users = new List<UserInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						users.Add(CreateUserFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return users.ToArray();

				if (errorCode == Error.GroupNotFound)
					throw new GroupNotFoundException(domain, group);
				if (errorCode == Error.AmbiguousGroupFound)
					throw new AmbiguousGroupFoundException(domain, group);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetGroupUsers", sqlException);
			}
		}

		/// <summary>
		/// Gets access subjects of the user with the given login.
		/// </summary>
		/// <param name="domain">Domain.</param>
		/// <param name="login">User's login.</param>
		/// <param name="dict">Collection of access subject entries.</param>
        public void GetUserAccessSubjectsByLogin(string domain, string login, out AccessSubjectEntryCollection dict)
		{
			// dict is an out parameter filled by the Internal method; if an exception escapes, the
			// caller gets no collection.
			try
			{
				OpenConnection();
				GetUserAccessSubjectsByLoginInternal(domain, login, out dict);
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

		public IEnumerable<GroupInfo> GetRoleGroups(string domain, string role)
		{
			try
			{
				OpenConnection();
				return GetRoleGroupsInternal(domain, role);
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
		/// Lists the groups holding one role. The rows are returned only on Error.Success, and role
		/// failures raise role exceptions.
		/// </summary>
		public IEnumerable<GroupInfo> GetRoleGroupsInternal(string domain, string role)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETROLEGROUPS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<GroupInfo> groups = new List<GroupInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						groups.Add(CreateGroupFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return groups.ToArray();

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetRoleGroups", sqlException);
			}
		}

		public IEnumerable<UserInfo> GetRoleUsers(string domain, string role)
		{
			try
			{
				OpenConnection();
				return GetRoleUsersInternal(domain, role);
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
		/// Lists the users holding one role, with the same status handling as
		/// GetRoleGroupsInternal.
		/// </summary>
		public IEnumerable<UserInfo> GetRoleUsersInternal(string domain, string role)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETROLEUSERS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, role);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<UserInfo> users = new List<UserInfo>();
				DbDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						users.Add(CreateUserFromReader(reader));
				}

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return users.ToArray();

				if (errorCode == Error.RoleNotFound)
					throw new RoleNotFoundException(domain, role);
				if (errorCode == Error.AmbiguousRoleFound)
					throw new AmbiguousRoleFoundException(domain, role);
                
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetRoleUsers", sqlException);
			}
		}

        /// <summary>
        /// Reads a user's access-subject entries by login. Columns are read by position, not by
        /// name: column 0 is the subject code, column 1 the subject type as an int, and columns 2
        /// and 3 the second code and type strings. GetString and GetInt32 throw on NULL, so every
        /// row must hold all four values.
        /// </summary>
        protected void GetUserAccessSubjectsByLoginInternal(string domain, string login, out AccessSubjectEntryCollection dict)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERASBYLOGIN");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LOGIN", 255, login);

            SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            SqlParameter prmUserACSubjectCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_USERACCESSSUBJECTCODE", SqlDbType.NVarChar, 255, null, ParameterDirection.Output);
            try
            {
                // dict is assigned before the reader opens, so the out parameter is set on every
                // normal exit, even when no rows come back.
                dict=new AccessSubjectEntryCollection();

                DbDataReader reader = cmd.ExecuteReader();
                // Add an entry of subject code/type for each one that exists in database.
                while (reader.Read())
                {
                    String subCode = reader.GetString(0);
                    // Casting an int to an enum does not validate it, so a number with no matching
                    // AccessSubjectType member still produces a value rather than an error.
                    AccessSubjectType subType = (AccessSubjectType)reader.GetInt32(1);
                    String subSubjectCode = reader.GetString(2);
                    String subSubjectType = reader.GetString(3);
                    dict.Add(new AccessSubjectEntry(subCode, subType, subSubjectCode, subSubjectType));
                }

                // Return value is available only after the reader is closed.
                reader.Close();
                int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
                if (errorCode == Error.Success)
                    return;

                if (errorCode == Error.UserNotFound)
                    throw new UserNotFoundException(domain, login);
                if (errorCode == Error.AmbiguousUserFound)
                    throw new AmbiguousUserFoundException(domain, login);

                throw new PrincipalDbAdapterException(errorCode);
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException("GetUserAccessSubjectsByLogin", sqlException);
            }
        }
		#endregion

		#region GetUserByLoginInternal
		/// <summary>
		/// Gets information about the user from database based on his login.
		/// </summary>
		/// <param name="domain">Security domain.</param>
		/// <param name="login">User's login.</param>
		/// <returns>Returns user information.</returns>
		protected UserInfo GetUserByLoginInternal(string domain, string login)
		{
			// Looks up one user by login. Both GetUserByLogin and the preference methods that need
			// a user code use it. A not-found result, whether signalled by Error.UserNotFound or
			// by success with no row, raises UserNotFoundForLoginException, and ambiguity raises
			// AmbiguousUserFoundException with the login.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERBYLOGIN");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LOGIN", 255, login);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				DbDataReader reader = cmd.ExecuteReader();
				try
				{
					UserInfo found = reader.Read() ? CreateUserFromReader(reader) : null;
					// Return value is available only after the reader is closed.
					reader.Close();
					int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
					if (errorCode == Error.Success)
					{
						if (found == null)
							throw new UserNotFoundForLoginException(domain, login);

						return found;
					}

					if (errorCode == Error.UserNotFound)
						throw new UserNotFoundForLoginException(domain, login);
					if (errorCode == Error.AmbiguousUserFound)
						throw new AmbiguousUserFoundException(domain, login);
					
					throw new PrincipalDbAdapterException(errorCode);
				}
				finally
				{
					// Closes the reader again if CreateUserFromReader or a check throws; on the
					// normal path the earlier Close has already run and this one has no effect.
					reader.Close();
				}
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUserByLoginInternal", sqlException);
			}
		}
		#endregion

		#region GetUserByEmailInternal
		/// <summary>
		/// Gets information about the user from database based on his email.
		/// </summary>
		/// <param name="domain">Security domain.</param>
		/// <param name="email">User's email.</param>
		/// <returns>Returns user information.</returns>
		protected UserInfo GetUserByEmailInternal(string domain, string email)
		{
			// Looks up one user by email. Only the first row is mapped, and success without a row
			// raises UserNotFoundForEmailException. Ambiguity raises AmbiguousUserFoundException
			// with the email.
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERBYEMAIL");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@V_DOMAIN", 255, domain);
			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@V_EMAIL", 255, email);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				DbDataReader reader = cmd.ExecuteReader();
				UserInfo found = reader.Read() ? CreateUserFromReader(reader) : null;
				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
				{
					if (found == null)
						throw new UserNotFoundForEmailException(domain, email);

					return found;
				}

				if (errorCode == Error.UserNotFound)
					throw new UserNotFoundForLoginException(domain, email);
				if (errorCode == Error.AmbiguousUserFound)
					throw new AmbiguousUserFoundException(domain, email);
				
				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetUserByEmailInternal", sqlException);
			}
		}
		#endregion

		#region GetAccessSubjects
		/// <summary>
		/// Wrapper returning the domain's access subjects as an array.
		/// </summary>
		public AccessSubjectInfo[] GetAccessSubjects(string domain)
		{
			try
			{
				OpenConnection();
				return GetAccessSubjectsInternal(domain);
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
		/// Same wrapper shape for pools; see GetPoolsInternal.
		/// </summary>
		public PoolInfo[] GetPools(string domain)
		{
            try
            {
                OpenConnection();
                return GetPoolsInternal(domain);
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
		/// Every row is mapped, with no first-column NULL check as in the other list methods. The
		/// rows are returned only on Error.Success. There are no specific codes here, so any other
		/// value becomes PrincipalDbAdapterException.
		/// </summary>
		protected AccessSubjectInfo[] GetAccessSubjectsInternal(string domain)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETASUBJECTS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);

			SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
			try
			{
				List<AccessSubjectInfo> subjects = new List<AccessSubjectInfo>();
				DbDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
					subjects.Add(CreateAccessSubjectFromReader(reader));

				// Return value is available only after the reader is closed.
				reader.Close();
				int errorCode = ConvertHelper.SafeObjectToInt(prmErrorCode.Value);
				if (errorCode == Error.Success)
					return subjects.ToArray();

				throw new PrincipalDbAdapterException(errorCode);
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetAccessSubjects", sqlException);
			}
		}

		/// <summary>
		/// Instance method, unlike the static user, group and role mappers, although it uses no
		/// instance state. Type stays a string here rather than an AccessSubjectType.
		/// </summary>
		protected AccessSubjectInfo CreateAccessSubjectFromReader(DbDataReader reader)
		{
            AccessSubjectInfo p = new AccessSubjectInfo
			                      	{
			                      		Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                                        CreatedBy = ConvertHelper.SafeObjectToString(reader["CreatedBy"]),
                                        CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CreatedDate"]),
                                        ModifiedBy = ConvertHelper.SafeObjectToString(reader["ModifiedBy"]),
                                        ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["ModifiedDate"]),
                                        Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                                        Type = ConvertHelper.SafeObjectToString(reader["Type"])
			                      	};

			return p;
		}

		/// <summary>
		/// Runs TELRARA_GETPOOLS without a return-value parameter, so success here simply means no
		/// SqlException was thrown. Every row is mapped.
		/// </summary>
		protected PoolInfo[] GetPoolsInternal(string domain)
		{
			DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETPOOLS");

			SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);

			try
			{
				List<PoolInfo> pools = new List<PoolInfo>();
				DbDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
					pools.Add(CreatePoolFromReader(reader));
                    
				return pools.ToArray();
			}
			catch (SqlException sqlException)
			{
				throw new DbAdapterException("GetPools", sqlException);
			}
		}

		/// <summary>
		/// Reads Code, Name and AccessSubject by name. The column here is AccessSubject, not the
		/// AccessSubjectCode column read by the user, group and role mappers.
		/// </summary>
		protected PoolInfo CreatePoolFromReader(DbDataReader reader)
		{
		    PoolInfo p = new PoolInfo
		                 	{
		                 		Code = ConvertHelper.SafeObjectToString(reader["Code"]),
		                 		Name = ConvertHelper.SafeObjectToString(reader["Name"]),
		                 		AccessSubject = ConvertHelper.SafeObjectToString(reader["AccessSubject"]),
		                 	};

			return p;
		}
		#endregion

        #region UserSignatures
        /// <summary>
        /// Wrapper for listing a user's signatures.
        /// </summary>
        public IEnumerable<UserSignature> GetUserSignatures(string domain, string userCode)
        {
            try
            {
                OpenConnection();
                return GetUserSignaturesInternal(domain, userCode);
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
        /// Lists a user's signatures, skipping rows whose first column is NULL. Only
        /// Error.UserNotFound and Error.AmbiguousUserFound are checked; any other code returns the
        /// rows read. The wrapped SqlException takes its message from the LocManager resource
        /// rather than an operation name.
        /// </summary>
        protected IEnumerable<UserSignature> GetUserSignaturesInternal(string domain, string userCode)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERSIGNATURES");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, userCode);

            SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                DbDataReader reader = cmd.ExecuteReader();

                List<UserSignature> signatures = new List<UserSignature>();

                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                        signatures.Add(CreateUserSignatureFromReader(reader));
                }

                // Return value is available only after the reader is closed.
                reader.Close();

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.UserNotFound)
                    throw new UserNotFoundException(domain, userCode);

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.AmbiguousUserFound)
                    throw new AmbiguousUserFoundException(domain, userCode);

                return signatures.ToArray();
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException(LocManager.Exceptions.UserSignatures_DbAdapter_GetUserSignaturesInternal, sqlException);
            }
        }

        public UserSignature GetUserSignature(string domain, string userCode, string code)
        {
            try
            {
                OpenConnection();
                return GetUserSignatureInternal(domain, userCode, code);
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
        /// Fetches one signature. A row is mapped only if it exists and its first column is not
        /// NULL. The signature not-found and ambiguous codes throw; otherwise a mapped signature is
        /// returned.
        /// </summary>
        protected UserSignature GetUserSignatureInternal(String domain, String userCode, String code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERSIGNATURE");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, userCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

            SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                DbDataReader reader = cmd.ExecuteReader();
                UserSignature signature = (reader.Read() && !reader.IsDBNull(0)) ? CreateUserSignatureFromReader(reader) : null;
                // Return value is available only after the reader is closed.
                reader.Close();

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.UserSignatureNotFound)
                    throw new UserSignatureNotFoundException(domain, userCode, code);

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.AmbiguousUserSignatureFound)
                    throw new AmbiguousUserSignatureFoundException(domain, userCode, code);

                if (signature != null)
                    return signature;
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException(LocManager.Exceptions.UserSignatures_DbAdapter_GetUserSignaturesInternal, sqlException);
            }

            // Reached when no signature was mapped and neither error code matched. For example, an
            // unrecognised status with no row returns null rather than throwing.
            return null;
        }

        public String CreateUserSignature(String domain, UserSignature obj)
        {
            try
            {
                OpenConnection();
                return CreateUserSignatureInternal(domain, obj);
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
        /// Creates a signature for obj.UserCode and returns obj.Code. Body goes as large text,
        /// while Name and the codes are 255-size strings. User not-found, ambiguous user and
        /// Error.UserSignatureAlreadyExists map to specific exceptions. Other codes become
        /// CreateUserSignatureException with a localized message.
        /// </summary>
        protected String CreateUserSignatureInternal(String domain, UserSignature obj)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_CREATEUSERSIGNATURE");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, obj.UserCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, obj.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, obj.Name);
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Body", obj.Body);

            SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                cmd.ExecuteNonQuery();
                int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
                if (returnedErrorCode == Error.Success)
                    return obj.Code;

                if (returnedErrorCode == Error.UserNotFound)
                    throw new UserNotFoundException(domain, obj.UserCode);

                if (returnedErrorCode == Error.AmbiguousUserFound)
                    throw new AmbiguousUserFoundException(domain, obj.UserCode);

                if (returnedErrorCode == Error.UserSignatureAlreadyExists)
                    throw new UserSignatureAlreadyExistsException(domain, obj.UserCode, obj.Code);

                throw new CreateUserSignatureException(LocManager.Exceptions.UserSignatures_DbAdapter_CreateUserSignatureFailed, returnedErrorCode);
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

        public void UpdateUserSignature(String domain, UserSignature obj)
        {
            try
            {
                OpenConnection();
                UpdateUserSignatureInternal(domain, obj);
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
        /// Sends the same five values as the create. Only the signature not-found and ambiguous
        /// codes are mapped; other failures become UpdateUserSignatureException with a localized
        /// message and the code.
        /// </summary>
        protected void UpdateUserSignatureInternal(String domain, UserSignature obj)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_UPDATEUSERSIGNATURE");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, obj.UserCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, obj.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, obj.Name);
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_Body", obj.Body);

            SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
                if (returnedErrorCode == Error.Success)
                    return;

                if (returnedErrorCode == Error.UserSignatureNotFound)
                    throw new UserSignatureNotFoundException(domain, obj.UserCode, obj.Code);

                if (returnedErrorCode == Error.AmbiguousUserSignatureFound)
                    throw new AmbiguousUserSignatureFoundException(domain, obj.UserCode, obj.Code);

                throw new UpdateUserSignatureException(LocManager.Exceptions.UserSignatures_DbAdapter_UpdateUserSignatureFailed, returnedErrorCode);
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

        public void DeleteUserSignature(String domain, String userCode, String code)
        {
            try
            {
                OpenConnection();
                DeleteUserSignatureInternal(domain, userCode, code);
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
        /// Deletes one signature, identified by domain, user code and signature code, with the same
        /// signature-level code mapping as the update.
        /// </summary>
        protected void DeleteUserSignatureInternal(String domain, String userCode, String code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_DELETEUSERSIGNATURE");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, userCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

            SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
                if (returnedErrorCode == Error.Success)
                    return;

                if (returnedErrorCode == Error.UserSignatureNotFound)
                    throw new UserSignatureNotFoundException(domain, userCode, code);

                if (returnedErrorCode == Error.AmbiguousUserSignatureFound)
                    throw new AmbiguousUserSignatureFoundException(domain, userCode, code);

                throw new DeleteUserSignatureException(LocManager.Exceptions.UserSignatures_DbAdapter_DeleteUserSignatureFailed, returnedErrorCode);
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
        /// Maps four columns by name; Body is read through SafeObjectToString like the short
        /// fields.
        /// </summary>
        protected UserSignature CreateUserSignatureFromReader(DbDataReader reader)
        {
            UserSignature sgn = new UserSignature
                               {
                                   Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                                   UserCode = ConvertHelper.SafeObjectToString(reader["UserCode"]),
                                   Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                                   Body = ConvertHelper.SafeObjectToString(reader["Body"])
                               };

            return sgn;
        }
        #endregion 

        #region UserStamps
        /// <summary>
        /// Wrapper for listing a user's stamps.
        /// </summary>
        public IEnumerable<UserStamp> GetUserStamps(string domain, string userCode)
        {
            try
            {
                OpenConnection();
                return GetUserStampsInternal(domain, userCode);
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
        /// Same flow as GetUserSignaturesInternal for stamps. Rows with a NULL first column are
        /// skipped, and only the user not-found and ambiguous codes throw.
        /// </summary>
        protected IEnumerable<UserStamp> GetUserStampsInternal(string domain, string userCode)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERSTAMPS");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, userCode);

            SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                DbDataReader reader = cmd.ExecuteReader();

                List<UserStamp> sgns = new List<UserStamp>();

                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                        sgns.Add(CreateUserStampFromReader(reader));
                }

                // Return value is available only after the reader is closed.
                reader.Close();

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.UserNotFound)
                    throw new UserNotFoundException(domain, userCode);

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.AmbiguousUserFound)
                    throw new AmbiguousUserFoundException(domain, userCode);

                return sgns.ToArray();
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException(LocManager.Exceptions.UserStamps_DbAdapter_GetUserStampsInternal, sqlException);
            }
        }

        public UserStamp GetUserStamp(string domain, string userCode, string code)
        {
            try
            {
                OpenConnection();
                return GetUserStampInternal(domain, userCode, code);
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
        /// Fetches one stamp. It returns null when nothing was mapped and no stamp error code
        /// matched, and throws for the stamp not-found and ambiguous codes.
        /// </summary>
        protected UserStamp GetUserStampInternal(String domain, String userCode, String code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_GETUSERSTAMP");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, userCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

            SqlParameter prmErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                DbDataReader reader = cmd.ExecuteReader();
                UserStamp stamp = (reader.Read() && !reader.IsDBNull(0)) ? CreateUserStampFromReader(reader) : null;
                // Return value is available only after the reader is closed.
                reader.Close();

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.UserStampNotFound)
                    throw new UserStampNotFoundException(domain, userCode, code);

                if (ConvertHelper.SafeObjectToInt(prmErrorCode.Value) == Error.AmbiguousUserStampFound)
                    throw new AmbiguousUserStampFoundException(domain, userCode, code);

                if (stamp != null)
                    return stamp;
            }
            catch (SqlException sqlException)
            {
                throw new DbAdapterException(LocManager.Exceptions.UserStamps_DbAdapter_GetUserStampInternal, sqlException);
            }

            return null;
        }

        public String CreateUserStamp(String domain, UserStamp obj)
        {
            try
            {
                OpenConnection();
                return CreateUserStampInternal(domain, obj);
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
        /// Creates a stamp and returns obj.Code. Uri goes as a 255-size string, unlike the
        /// large-text Body of signatures. Error.UserStampAlreadyExists and the two user codes map
        /// to specific exceptions.
        /// </summary>
        protected String CreateUserStampInternal(String domain, UserStamp obj)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_CREATEUSERSTAMP");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, obj.UserCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, obj.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, obj.Name);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Uri", 255, obj.Uri);

            SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            try
            {
                cmd.ExecuteNonQuery();
                int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
                if (returnedErrorCode == Error.Success)
                    return obj.Code;

                if (returnedErrorCode == Error.UserNotFound)
                    throw new UserNotFoundException(domain, obj.UserCode);

                if (returnedErrorCode == Error.AmbiguousUserFound)
                    throw new AmbiguousUserFoundException(domain, obj.UserCode);

                if (returnedErrorCode == Error.UserStampAlreadyExists)
                    throw new UserStampAlreadyExistsException(domain, obj.UserCode, obj.Code);

                throw new CreateUserStampException(LocManager.Exceptions.UserStamps_DbAdapter_CreateUserStampFailed, returnedErrorCode);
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

        public void UpdateUserStamp(String domain, UserStamp obj)
        {
            try
            {
                OpenConnection();
                UpdateUserStampInternal(domain, obj);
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
        /// Sends the same values as the create. The stamp not-found and ambiguous codes raise their
        /// exceptions, and other failures raise UpdateUserStampException with the code.
        /// </summary>
        protected void UpdateUserStampInternal(String domain, UserStamp obj)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_UPDATEUSERSTAMP");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, obj.UserCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, obj.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name", 255, obj.Name);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Uri", 255, obj.Uri);

            SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
                if (returnedErrorCode == Error.Success)
                    return;

                if (returnedErrorCode == Error.UserStampNotFound)
                    throw new UserStampNotFoundException(domain, obj.UserCode, obj.Code);

                if (returnedErrorCode == Error.AmbiguousUserStampFound)
                    throw new AmbiguousUserStampFoundException(domain, obj.UserCode, obj.Code);

                throw new UpdateUserStampException(LocManager.Exceptions.UserStamps_DbAdapter_UpdateUserStampFailed, returnedErrorCode);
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

        public void DeleteUserStamp(String domain, String userCode, String code)
        {
            try
            {
                OpenConnection();
                DeleteUserStampInternal(domain, userCode, code);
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
        /// Deletes one stamp, with the same stamp-level code mapping as the update.
        /// </summary>
        protected void DeleteUserStampInternal(String domain, String userCode, String code)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, @"TELRARA_DELETEUSERSTAMP");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_USERCODE", 255, userCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE", 255, code);

            SqlParameter errorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int returnedErrorCode = ConvertHelper.SafeObjectToInt(errorCode.Value);
                if (returnedErrorCode == Error.Success)
                    return;

                if (returnedErrorCode == Error.UserStampNotFound)
                    throw new UserStampNotFoundException(domain, userCode, code);

                if (returnedErrorCode == Error.AmbiguousUserStampFound)
                    throw new AmbiguousUserStampFoundException(domain, userCode, code);

                throw new DeleteUserStampException(LocManager.Exceptions.UserStamps_DbAdapter_DeleteUserStampFailed, returnedErrorCode);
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
        /// Maps Code, UserCode, Name and Uri by column name.
        /// </summary>
        protected UserStamp CreateUserStampFromReader(DbDataReader reader)
        {
            UserStamp sgn = new UserStamp()
                {
                    Code = ConvertHelper.SafeObjectToString(reader["Code"]),
                    UserCode = ConvertHelper.SafeObjectToString(reader["UserCode"]),
                    Name = ConvertHelper.SafeObjectToString(reader["Name"]),
                    Uri = ConvertHelper.SafeObjectToString(reader["Uri"]),
                };

            return sgn;
        }
        #endregion 

        #region Helpers
        /// <summary>
		/// Creates instance of User class and fills it with information that is get from reader (or database).
		/// </summary>
		/// <param name="reader">Reading frame that stores information about the user.</param>
		/// <returns>Instance of User class that contains all information about the user.</returns>
		protected static UserInfo CreateUserFromReader(DbDataReader reader)
		{
			// Ten columns are required by name. Status, FirstName and LastName are read only when
			// IsColumnExist finds them, so the same mapper serves result sets with or without
			// those columns. For example, a row without a Status column leaves p.Status at
			// UserInfo's default. A Status column present is converted with Status.Active passed
			// as the default.
			UserInfo p = new UserInfo
			             	{
			             		AccessSubjectId = ConvertHelper.SafeObjectToString(reader["AccessSubjectCode"]),
			             		Code = ConvertHelper.SafeObjectToString(reader["Code"]),
			             		CreatedBy = ConvertHelper.SafeObjectToString(reader["CreatedBy"]),
			             		CreatedDate = ConvertHelper.SafeObjectToDateTime(reader["CreatedDate"]),
			             		Login = ConvertHelper.SafeObjectToString(reader["Login"]),
			             		ModifiedBy = ConvertHelper.SafeObjectToString(reader["ModifiedBy"]),
			             		ModifiedDate = ConvertHelper.SafeObjectToDateTime(reader["ModifiedDate"]),
			             		Profile = ConvertHelper.SafeObjectToString(reader["Profile"]),
			             		Source = ConvertHelper.SafeIntToEnum(ConvertHelper.SafeObjectToInt(reader["Source"]), Source.Automatic),
			             		Name = ConvertHelper.SafeObjectToString(reader["Name"])
			             	};

			if (IsColumnExist(reader, "Status"))
				p.Status = ConvertHelper.SafeIntToEnum(ConvertHelper.SafeObjectToInt(reader["Status"]), Status.Active);

			if (IsColumnExist(reader, "FirstName"))
				p.FirstName = ConvertHelper.SafeObjectToString(reader["FirstName"]);
			if (IsColumnExist(reader, "LastName"))
				p.LastName = ConvertHelper.SafeObjectToString(reader["LastName"]);

			return p;
		}
		
		/// <summary>
		/// Reads the listed profile columns by name. Locale, Country, Language and Timezone are
		/// read only when those columns exist, converted with SafeObjectToLong, and Photo is
		/// optional in the same way.
		/// </summary>
		protected UserProfileInfo CreateUserProfileFromReader(DbDataReader reader)
		{
            UserProfileInfo up = new UserProfileInfo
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
            // BirthdayText is the short-date form of Birthday and stays unset when the date is
            // NULL.
            if (up.Birthday.HasValue && IsColumnExist(reader, "Birthday"))
                up.BirthdayText = ConvertHelper.SafeDateTimeToString(up.Birthday.Value, "d");
            if(IsColumnExist(reader, "Locale"))
                up.Locale = ConvertHelper.SafeObjectToLong(reader["Locale"]);
            if (IsColumnExist(reader, "Country"))
                up.Country = ConvertHelper.SafeObjectToLong(reader["Country"]);
            if (IsColumnExist(reader, "Photo"))
                up.Photo = ConvertHelper.SafeObjectToString(reader["Photo"]);
            if (IsColumnExist(reader, "Language"))
                up.Language = ConvertHelper.SafeObjectToLong(reader["Language"]);
            if (IsColumnExist(reader, "Timezone"))
                up.Timezone = ConvertHelper.SafeObjectToLong(reader["Timezone"]);
            return up;
		}

        /// <summary>
        /// The ZoneTitle column fills TimezoneTitle. The three title columns are required, while
        /// Locale, LocaleCode, Language and Timezone are optional.
        /// </summary>
        protected UserPreferenceInfo CreateUserPreferenceFromReader(DbDataReader reader)
        {
            UserPreferenceInfo up = new UserPreferenceInfo
            {
                LocaleTitle = ConvertHelper.SafeObjectToString(reader["LocaleTitle"]),
                LanguageTitle = ConvertHelper.SafeObjectToString(reader["LanguageTitle"]),
                TimezoneTitle = ConvertHelper.SafeObjectToString(reader["ZoneTitle"]),
            };
            if (IsColumnExist(reader, "Locale"))
                up.Locale = ConvertHelper.SafeObjectToLong(reader["Locale"]);
            if (IsColumnExist(reader, "LocaleCode"))
                up.LocaleCode = ConvertHelper.SafeObjectToString(reader["LocaleCode"]);
            if (IsColumnExist(reader, "Language"))
                up.Language = ConvertHelper.SafeObjectToLong(reader["Language"]);
            if (IsColumnExist(reader, "Timezone"))
                up.Timezone = ConvertHelper.SafeObjectToLong(reader["Timezone"]);
            return up;
        }
		#endregion

		#region Sql provider-objects factory
		/// <summary>
		/// Creates specified DbCommand object descendant for SQL Server .NET Data Provider.
		/// </summary>
		/// <returns>Object that inherits DbCommand.</returns>
		public override DbCommand CreateCommand()
		{
			// Each call returns a new SqlCommand with no parameters attached.
			return new SqlCommand();
		}
        #endregion

        /// <summary>
        /// Every public wrapper calls this before rethrowing. InvalidSessionException and
        /// SessionNotFoundException bypass the base handler, and all other exceptions go to
        /// base.HandleException. Bypassing does not swallow them, because the wrapper's bare throw
        /// still propagates the exception to the caller.
        /// </summary>
        protected override void HandleException(Exception exception)
        {
            if ((exception is InvalidSessionException) ||
                (exception is SessionNotFoundException))
            {
                // Session exceptions are not passed to the base handler.
            }
            else 
                base.HandleException(exception);
         }

    }
}
