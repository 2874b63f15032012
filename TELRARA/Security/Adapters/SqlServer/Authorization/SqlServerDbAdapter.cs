/*
 * Implements the authorization adapter against SQL Server: access checks, lookups, and
 * create/delete/update operations for access objects, subjects, object types, permissions and ACL
 * entries. Each public operation opens the connection, calls its Internal counterpart, passes any
 * exception to HandleException and rethrows it, and closes the connection in a finally block. The
 * Internal methods depend on that open connection. They build a command with GetCommand, either a
 * stored procedure or a SELECT from a table-valued function, and add parameters through
 * SqlServerDatabaseAdapterHelper. For stored procedures, they read the integer return value, where
 * 0 means success and other values are mapped to typed exceptions. Lists of subject and object
 * codes travel as single comma-joined strings.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using TELRARA.Framework.Service.Adapters;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions;
using TELRARA.Security.Common.Exceptions.AccessObject;
using TELRARA.Security.Common.Exceptions.AccessObjectType;
using TELRARA.Security.Common.Exceptions.AccessSubject;
using TELRARA.Security.Common.Exceptions.Permission;
using TELRARA.Security.Common.Exceptions.Session;
using TELRARA.Security.Common.Exceptions.ACL;
using TELRARA.Security.Exceptions;

#endregion

namespace TELRARA.Security.Adapters.SqlServer.Authorization
{
    /// <summary>
    /// Authorization adapter for SQL Server databases.
    /// </summary>
    internal partial class SqlServerDbAdapter : BaseDatabaseAdapter, IAuthorizationAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerDbAdapter"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public SqlServerDbAdapter(DbAdapterConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Creates the provider factory.
        /// </summary>
        /// <returns>The provider factory.</returns>
        public override DbProviderFactory CreateProviderFactory()
        {
            // Returns the process-wide SqlClientFactory singleton instead of constructing a
            // factory, so every call yields the same instance.
            return SqlClientFactory.Instance;
        }

        /// <summary>
        /// Determines whether the specified domain is authorized.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="subjects">The subjects.</param>
        /// <param name="obj">The okbject.</param>
        /// <param name="permission">The permission.<param>
        /// <returns>True if the specified domain is authorized; otherwise, false.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        public bool IsAuthorized(string domain,
                                 string[] subjects,
                                 string obj,
                                 string permission)
        {
            // The internal check runs inside the connection opened here; the finally block closes
            // it whether the check returns true, returns false or throws.
            try
            {
                OpenConnection();
                return IsAuthorizedInternal(domain, subjects, obj, permission);
            }
            catch (Exception e)
            {
                // Every failure reaches HandleException first, including the
                // AuthorizationException built by the internal method. The override below returns
                // early for session-lookup exceptions, but the bare throw that follows still
                // rethrows them with their original stack trace.
                HandleException(e);
                throw;
            }
            finally
            {
                // Runs after the internal method's result has been computed, so the connection is
                // closed before the caller receives the boolean.
                CloseConnection(false);
            }
        }

        /// <summary>
        /// get authorized objectList.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="subjects">The subjects.</param>
        /// <param name="objects">The objecs.</param>
        /// <param name="permission">The permission.<param>
        /// <returns>The codes of the authorized objects.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        public string[] GetAuthorized(string domain, string[] subjects, string[] objects, string permission)
        {
            // Same open, delegate, handle, close sequence as IsAuthorized. Here the internal
            // method returns a zero-length array, not null, when no object code comes back.
            try
            {
                OpenConnection();
                return GetAuthorizedInternal(domain, subjects, objects, permission);
            }
            catch (Exception e)
            {
                // A null subjects or objects array makes String.Join throw inside the internal
                // method before any query runs. That exception also lands here and is rethrown
                // unchanged after HandleException.
                HandleException(e);              
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// get access objects.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="subjects">The subjects.</param>        
        /// <param name="permission">The permission.<param>
        /// <returns>The codes of the accessible objects.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        public string[] GetAccessObjects(string domain, string[] subjects, string permission)
        {
            // Unlike GetAuthorized, this result can be null. The internal method returns null when
            // no non-NULL code comes back, so callers must test for null rather than for a length
            // of zero.
            try
            {
                OpenConnection();
                return GetAccessObjectsInternal(domain, subjects, permission);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// create AccessObject
        /// </summary>
        /// <param name="domain">The domain.</param>    
        /// <param name="environment">The environment.</param>
        /// <param name="obj">The AccessObjectInfo.<param>
        /// <returns>The code of the created access object.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        public string CreateAccessObject(string domain,
                                         string environment,
                                         AccessObjectInfo obj)
        {
            // The code returned is the one the caller put in obj.Code. It is echoed back only when
            // the stored procedure reports status 0.
            try
            {
                OpenConnection();
                return CreateAccessObjectInternal(domain,environment,obj);
            }
            catch (Exception e)
            {
                // Typed failures such as AccessObjectAlreadyExistsException or
                // AccessObjectTypeNotFoundException pass through HandleException here and are then
                // rethrown as they are.
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Deletes the access object.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The access object code.</param>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessObjectNotFoundException">Thrown when the Access object is unknown.</exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">Thrown when more than one access object exists in the matching domain.</exception>
        public void DeleteAccessObject(string domain, string code)
        {
            // Returns normally only when the procedure reports status 0. An unknown or ambiguous
            // code surfaces as an exception, so deleting a missing object is never silently
            // ignored.
            try
            {
                OpenConnection();
                DeleteAccessObjectInternal(domain, code);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Creates the access subject.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="obj">The AccessSubject.<param>
        /// <returns>The code of the created access subject.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        public string CreateAccessSubject(string domain, string environment, AccessSubjectInfo obj)
        {
            // Echoes obj.Code on success. A duplicate code comes back from the internal method as
            // AccessSubjectAlreadyExistsException.
            try
            {
                OpenConnection();
                return CreateAccessSubjectInternal(domain, environment, obj);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Deletes the access subject.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The access subject code.</param>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessSubjectNotFoundException">Thrown when the Access subject is unknown.</exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">Thrown when more than one access subject exists in the matching domain.</exception>
        public void DeleteAccessSubject(string domain, string code)
        {
            // Deletion is by code within the domain. Not-found and ambiguous results are raised as
            // subject exceptions by the internal method.
            try
            {
                OpenConnection();
                DeleteAccessSubjectInternal(domain, code);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Create AccessobjectType.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="info">The AccessObjectType information.</param>
        /// <returns>The code of the created access object type.</returns>            
        public string CreateAccessObjectType(string domain, AccessObjectTypeInfo info)
        {
            // Unlike the object and permission creators, this takes no environment argument. The
            // internal call sends no environment or local code for a type.
            try
            {
                OpenConnection();
                return CreateAccessObjectTypeInternal(domain, info);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete AccessobjectType.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The AccessObjectType code.</param>
        public void DeleteAccessObjectType(string domain, string code, bool isDelete)
        {
            // Besides not-found and ambiguous results, a type deletion can fail with
            // AccessObjectTypeIsInUseException when the procedure returns 1023.
            try
            {
                OpenConnection();
                DeleteAccessObjectTypeInternal(domain, code, isDelete);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Create Permission
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="info">The PermissionInfo.<param>
        /// <returns>The code of the created permission.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        public string CreatePermission(string domain, string environment, PermissionInfo info)
        {
            // A permission names an access object type in info.AccessObjectType. Besides a
            // duplicate permission code, the call can therefore fail because that type code is
            // unknown or matches more than one type.
            try
            {
                OpenConnection();
                return CreatePermissionInternal(domain,environment,info);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete Permission.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The Permission code.</param>
        public void DeletePermission(string domain, string code)
        {
            // Deletion is by permission code within the domain. Not-found and ambiguous results
            // come back as permission exceptions.
            try
            {
                OpenConnection();
                DeletePermissionInternal(domain, code);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Update Access.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="info">The <see cref="ACLInfo"></see> information.</param>        
        public void UpdateAccess(string domain, ACLInfo info)
        {
            // Writes one ACL entry identified by subject, object and permission codes. The
            // internal method can tell which of the three lookups failed from the prefix of the
            // status code.
            try
            {
                OpenConnection();
                UpdateAccessInternal(domain, info);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete Access.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="accessSubject">The access subject Code.</param>
        /// <param name="accessObject">The access object Code.</param>
        /// <param name="permission">The permission Code.</param>     
        public void DeleteAccess(string domain, string accessSubject, string accessObject, string permission)
        {
            // Removes the single ACL entry matching all three codes; a missing or duplicated entry
            // surfaces as an ACL exception.
            try
            {
                OpenConnection();
                DeleteAccessInternal(domain, accessSubject, accessObject, permission);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete Access.
        /// </summary>
        /// <param name="domain">The domain.</param>   
        /// <param name="accessSubject">The access subject Code.</param> 
        public void DeleteAccess(string domain, string accessSubject)
        {
            // Passes only the domain and subject code, so this binds to the two-argument
            // DeleteAccessInternal overload rather than the four-argument one used above.
            try
            {
                OpenConnection();
                DeleteAccessInternal(domain, accessSubject);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }
        /// <summary>
        /// Get ACls with AccessSubjectType according to access object code.
        /// </summary>        
        /// <param name="domain">The domain.</param>
        /// <param name="accessObject">The accesss object Code.</param>        
        /// <returns>
        /// The information about all the ACLs.
        /// </returns>     
        public  ACLWithAccessSubjectTypeInfo[] GetACLByAccessObject(string domain, string accessObject)
        {
            // Returns every ACL row stored for one access object, each with its subject's type. An
            // empty array, not null, comes back when the object resolves but has no rows.
            try
            {
                OpenConnection();
                return GetACLByAccessObjectInternal(domain,accessObject);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }
      
        /// <summary>
        /// Determines whether the specified domain is authorized.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="subjects">The subjects.</param>
        /// <param name="obj">The okbject.</param>
        /// <param name="permission">The permission.<param>
        /// <returns>True if the specified domain is authorized; otherwise, false.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        protected bool IsAuthorizedInternal(string domain, string[] subjects, string obj, string permission)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_ISAUTHORIZED");
            // Domain, object and permission codes are sent as strings sized 255. The large-text
            // helper is used only for the joined subject list, whose length grows with the number
            // of subjects.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DomainId", 255, domain);
            // All subject codes go in one comma-separated value, so a user and its groups are
            // checked in a single round trip. For subjects {"userA","groupB"} the value sent is
            // "userA,groupB"; an empty array sends an empty string.
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_ACCESSSUBJECTCODESCSV", String.Join(",", subjects));
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_AccessObjectCode", 255, obj);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PermissionCode", 255, permission);
            // The procedure reports its decision through this integer output parameter. Its value
            // is only read after execution has completed.
            SqlParameter paramIsAuthorized = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_IsAuthorized", SqlDbType.Int, 0, null, ParameterDirection.Output);
            // The return value carries the status. 0 means the value in @v_IsAuthorized is valid;
            // anything else means the check itself failed.
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);
            
            try
            {
                // Execute query
                cmd.ExecuteNonQuery();
                // The status is read before the output flag, which is only consulted when the
                // status is 0.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    // Only the value 1 counts as authorized. An output of 0, or of any other
                    // number such as 2, yields false.
                    var isAuthorized = ConvertHelper.SafeObjectToInt(paramIsAuthorized.Value) == 1;
                    // Return Result
                    return isAuthorized;
                }

                // HandleErrorCode throws a session exception for 1003, 1020, 1021 or 1004. For any
                // other nonzero status it returns, and the next line throws a generic
                // AuthorizationException, so a nonzero status never produces a boolean.
                HandleErrorCode(domain, errorCode);

                throw new AuthorizationException(domain);
            }
            catch (SqlException e)
            {
                // Database errors are wrapped together with the domain. The exceptions thrown
                // above are not SqlExceptions, so they skip this handler and reach the public
                // wrapper as they are.
                throw new AuthorizationException(domain, e);
            }
        }

        /// <summary>
        /// Gets the objects the specified subjects are authorized for.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="subjects">The subjects.</param>
        /// <param name="objects">The okbjects.</param>
        /// <param name="permission">The permission.<param>
        /// <returns>The codes of the authorized objects.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        protected string[] GetAuthorizedInternal(string domain, string[] subjects,string[] objects, string permission)
        {
            // Selects from a table-valued function rather than calling a stored procedure. There
            // is no return-value status here, so failures arrive only as SqlException.
            DbCommand cmd = GetCommand(CommandType.Text,
                "SELECT * FROM telrara_getallowedaobylistsi(@v_DomainId, @v_AccessSubjectCodesCSV, @v_AccessObjectCodeList, @v_PermissionCode)");
            // Both lists are flattened to comma-separated strings. Objects {"A1","A2","A3"} become
            // "A1,A2,A3", and each non-NULL first-column value the function returns is taken as an
            // authorized object code.
            string subjectsCSV = String.Join(",", subjects);
            string objectsList = String.Join(",", objects);

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DomainId", 255, domain);
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_AccessSubjectCodesCSV", subjectsCSV);
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_AccessObjectCodeList", objectsList);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PermissionCode", 255, permission);

            try
            {               
                // Only the first column of each row is read. Any further columns produced by
                // SELECT * are ignored.
                DbDataReader reader = cmd.ExecuteReader();
                List<String> results = new List<String>();
                while (reader.Read())
                {
                    // Rows whose first column is NULL are skipped rather than adding a null entry,
                    // so the array holds only actual codes.
                    if (!reader.IsDBNull(0))
                    {
                        string aoCode = reader.GetString(0);
                        results.Add(aoCode);
                    }
                }

                // With no usable rows this returns a zero-length array rather than null, which
                // differs from GetAccessObjectsInternal below.
                if(results.Count>0)
                {
                    return results.ToArray();
                }
                return new string[0];
            }
            catch (SqlException e)
            {
                // Query failures are wrapped with the domain; the public wrapper then hands the
                // wrapped exception to HandleException.
                throw new AuthorizationException(domain, e);
            }
        }

        /// <summary>
        /// Get all the objects which is has the access to a set of subjects and permissoin.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="subjects">The subjects.</param>
        /// <param name="permission">The permission.<param>
        /// <returns>The codes of the accessible objects, or null when there are none.</returns>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        protected string[] GetAccessObjectsInternal(string domain, string[] subjects, string permission)
        {
            // Uses the same table-valued-function approach as GetAuthorizedInternal but passes no
            // object list. The rows are read as the object codes the subjects can reach with this
            // permission.
            DbCommand cmd = GetCommand(CommandType.Text,
                 "SELECT * FROM TELRARA_GETALLOWEDACCESSOBJECTS(@v_DomainId, @v_AccessSubjectCodesCSV, @v_PermissionCode)");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DomainId", 255, domain);
            // Subject codes are comma-joined exactly as in IsAuthorizedInternal. A single subject
            // {"userA"} is sent as "userA" with no separator.
            SqlServerDatabaseAdapterHelper.AddLargeTextParam(cmd, "@v_ACCESSSUBJECTCODESCSV", String.Join(",", subjects));
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PermissionCode", 255, permission);

            try
            {
                DbDataReader reader = cmd.ExecuteReader();
                List<string> results = new List<string>();
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                    {
                        // Rows with a NULL first column are skipped, as in GetAuthorizedInternal.
                        results.Add(reader.GetString(0));
                    }
                }

                // A non-empty list becomes the returned array.
                if (results.Count > 0)
                {
                    return results.ToArray();
                }
                // Both no rows and only-NULL rows end here with null, as the method's
                // documentation states.
                return null;
            }
            catch (SqlException e)
            {
                // SQL errors are wrapped with the domain, like the other two lookup methods.
                throw new AuthorizationException(domain, e);
            }
        }

        /// <summary>
        /// Internal implementation for creating a new access object.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="info">The information about the Access object (Code, Name, CreatedBy, ModifiedBy etc.)</param>
        /// <returns>
        /// The code of the newly created access object.
        /// </returns>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="CreateAccessObjectException">Thrown when creation failed.</exception>
        protected string CreateAccessObjectInternal(string domain,string environment,
                                                    AccessObjectInfo info)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_CREATEACCESSOBJECT");           
            
            // The domain and Code identify the new object. AccessObjectType is the code of a type
            // the procedure must resolve, which is why unknown and ambiguous type statuses are
            // mapped below.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, info.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ACCESSOBJECTTYPECODE",
                                                          255, info.AccessObjectType);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name",
                                                          255, info.Name);
            // Creation and modification dates and users are taken from the caller's info object as
            // supplied; nothing here fills them in or checks them.
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate",
                                                            info.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy",
                                                          255, info.CreatedBy);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate",
                                                            info.ModifiedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy",
                                                          255, info.ModifiedBy);
            // LocalCode and the environment are sent alongside the domain-wide Code.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LOCALCODE",
                                                          255, info.LocalCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ENVID",
                                                          255, environment);
           
            // The procedure's return value is captured here as the status and read once
            // ExecuteNonQuery has finished.
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                // Status 0 means the row was created; every other value is turned into an
                // exception below.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    // Echoes the caller's code; no database-generated identifier is returned.
                    return info.Code;
                }
                switch (errorCode)
                {


                    // In this method 1020 and 1021 concern the access object type named in info,
                    // not the new object, so both exceptions carry info.AccessObjectType.
                    case 1020:
                        throw new AccessObjectTypeNotFoundException(domain, info.AccessObjectType);
                    case 1021:
                        throw new AmbiguousAccessObjectTypeFoundException(domain, info.AccessObjectType);
                    // 1004 means an access object with this code already exists in the domain.
                    case 1004:
                        throw new AccessObjectAlreadyExistsException(domain, info.Code);
                    // Any other nonzero status, for example 5, becomes a
                    // CreateAccessObjectException that keeps the number for diagnosis.
                    default:
                        throw new CreateAccessObjectException("Create access object failed", errorCode);


                }
            }
            catch (SqlException)
            {
                // SQL errors and the typed exceptions thrown above both leave this method
                // unchanged and are handled by the public wrapper.
                throw;
            }
            catch (Exception)
            {
                throw;
            }
         
        }

        /// <summary>
        /// Internal implementation for deleting an access object.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The access object code.</param>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessObjectNotFoundException">Thrown when the Access object is unknown.</exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">Thrown when more than one access object exists in the matching domain.</exception>
        protected void DeleteAccessObjectInternal(string domain, string code)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_DELETEACCESSOBJECT");
           
            // Only the domain and code are needed; the procedure finds the object by code within
            // that domain.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, code);

            // The return value again carries the status, where 0 means the object was deleted.
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                // The status is read after the procedure has run.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    return;
                }
                switch(errorCode)
                {
                  

                    // 1020 means no object with this code exists in the domain, and 1021 means
                    // more than one does. Both exceptions carry the code that was looked up.
                    case 1020:
                        throw new AccessObjectNotFoundException(domain, code);
                    case 1021:
                        throw new AmbiguousAccessObjectFoundException(domain, code);
                    // The message embeds the status. For example, status 7 gives "Delete access
                    // object failed. Error '7'", and the number is also passed separately.
                    default:
                        throw new DeleteAccessObjectException(
                            string.Format("Delete access object failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Internal implementation for creating a new access subject.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="info">The information about the Access subject (Code, Name, CreatedBy, ModifiedBy etc.)</param>
        /// <returns>
        /// The code of the newly created access subject.
        /// </returns>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        protected string CreateAccessSubjectInternal(string domain,string environment, AccessSubjectInfo info)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_CREATEACCESSSUBJECT");
            
            // The subject is identified by the domain and Code, and the Type string travels with
            // it.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, info.Code);
            // The subject's type is sent as a string code of up to 255 characters rather than as a
            // numeric enum.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Type",
                                                          255, info.Type);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name",
                                                          255, info.Name);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate",
                                                            info.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy",
                                                          255, info.CreatedBy);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate",
                                                            info.ModifiedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy",
                                                          255, info.ModifiedBy);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LOCALCODE",
                                                          255, info.LocalCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ENVID",
                                                          255, environment);
            
            SqlParameter paramSubjectId = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_AccessSubjectId",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.Output);
            // Return-value status for the creation, where 0 means created.
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    
                    // Success echoes the supplied code, as in the other create methods.
                    return info.Code;
                }
                switch (errorCode)
                {
                    // Subject creation maps only 1004, a duplicate code, to a specific exception.
                    // A 1020 or 1021 here falls into the default branch and becomes
                    // CreateAccessSubjectException.
                    case 1004:
                        throw new AccessSubjectAlreadyExistsException(domain, info.Code);
                    default:
                        throw new CreateAccessSubjectException(
                            "Create access subject failed", errorCode);
                }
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
        /// Internal implementation for deleting an access subject.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The access subject code.</param>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessSubjectNotFoundException">Thrown when the Access subject is unknown.</exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">Thrown when more than one access subject exists in the matching domain.</exception>
        protected void DeleteAccessSubjectInternal(string domain, string code)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_DELETEACCESSSUBJECT");
           
            // Deletion needs only the domain and the subject code.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, code);

            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    return;
                }
                switch (errorCode)
                {
                    // 1020 is an unknown subject and 1021 a code shared by several subjects. Both
                    // exceptions carry the requested code.
                    case 1020:
                        throw new AccessSubjectNotFoundException(domain, code);
                    case 1021:
                        throw new AmbiguousAccessSubjectFoundException(domain, code);
                    default:
                        // Unmapped statuses keep the number both in the message and as a separate
                        // value, e.g. status 9 gives "Delete access subject failed. Error '9'".
                        throw new DeleteAccessSubjectException(
                            string.Format("Delete access subject failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Internal implementation for creating a new access object type.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="info">The information about the object Sbuject (Code, Name, CreatedBy, ModifiedBy etc.)</param>
        /// <returns>
        /// The code of the newly created access object type.
        /// </returns>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        protected string CreateAccessObjectTypeInternal(string domain, AccessObjectTypeInfo info)
        {            
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_CREATEACCESSOBJECTTYPE");
            
            // A type carries no environment, local code or parent type, so only the domain, code,
            // name and audit fields are sent.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, info.Code);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name",
                                                          255, info.Name);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate",
                                                            info.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy",
                                                          255, info.CreatedBy);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate",
                                                            info.ModifiedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy",
                                                          255, info.ModifiedBy);
           
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
           
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();                

                // Status 0 means the type was created.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);

                if (errorCode == 0)
                {
                    return info.Code;
                }
                switch (errorCode)
                {
                    // 1004 means the type code is already taken in the domain; as with subjects,
                    // no other status has a specific exception.
                    case 1004:
                        throw new AccessObjectTypeAlreadyExistsException(domain, info.Code);
                    default:
                        throw new CreateAccessObjectTypeException(
                            "Create access object type failed", errorCode);
                }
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
        /// Internal implementation for deleting an access object type.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The access object type code.</param>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessObjectTypeNotFoundException">Thrown when the Access object type is unknown.</exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">Thrown when more than one access object exists in the matching domain.</exception>
        protected void DeleteAccessObjectTypeInternal(string domain, string code, bool isDelete)
        {            
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_DELETEACCESSOBJECTTYPE");
           
            // The type is located by domain and code only.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                           255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                           255, code);

            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    return;
                }
                switch (errorCode)
                {
                    // 1020 and 1021 are the not-found and ambiguous results for the type code.
                    case 1020:
                        throw new AccessObjectTypeNotFoundException(domain, code);
                    case 1021:
                        throw new AmbiguousAccessObjectTypeFoundException(domain, code);
                    // 1023 occurs only for types in this class. It means the type is still in use,
                    // and the exception carries only the code, without the domain.
                    case 1023:
                        throw new AccessObjectTypeIsInUseException(code);               
                    default:
                        // Any other status, e.g. 3, gives "Delete access object type failed. Error
                        // '3'".
                        throw new DeleteAccessObjectTypeException(
                            string.Format("Delete access object type failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Internal implementation for creating a new permission.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="info">The information about the permission Sbuject (Code, Name, CreatedBy, ModifiedBy etc.)</param>
        /// <returns>
        /// The code of the newly created permission.
        /// </returns>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="CreatePermissionException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        protected string CreatePermissionInternal(string domain,string environment, PermissionInfo info)
        {            
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_CREATEPERMISSION");
            
            // Besides its own code, a permission sends the code of the access object type it
            // belongs to, plus local code and environment like access objects do.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, info.Code);
            // This type code is resolved by the procedure; unknown or ambiguous values produce the
            // type exceptions below rather than permission ones.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ACCESSOBJECTTYPECODE",
                                                          255, info.AccessObjectType);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Name",
                                                          255, info.Name);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate",
                                                            info.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy",
                                                          255, info.CreatedBy);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate",
                                                            info.ModifiedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ModifiedBy",
                                                          255, info.ModifiedBy);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_LOCALCODE",
                                                          255, info.LocalCode);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ENVID",
                                                          255, environment);
                                                      
            
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
           
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);

                if (errorCode == 0)
                {
                    return info.Code;
                }
                switch (errorCode)
                {
                    // As in CreateAccessObjectInternal, 1020 and 1021 refer to the type in
                    // info.AccessObjectType, not to the permission being created.
                    case 1020:
                        throw new AccessObjectTypeNotFoundException(domain, info.AccessObjectType);
                    case 1021:
                        throw new AmbiguousAccessObjectTypeFoundException(domain, info.AccessObjectType);
                    // 1004 means a permission with this code already exists in the domain.
                    case 1004:
                        throw new PermissionAlreadyExistsException(domain, info.Code);
                    default:
                        throw new CreatePermissionException(
                            "Create permission failed", errorCode);
                }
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
        /// Internal implementation for deleting an permission.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="code">The permission code.</param>
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="PermissionNotFoundException">The permission is unknown</exception>
        /// <exception cref="AmbiguousPermissionFoundException">Thrown when more that one permission found with the specified code.</exception>     
        protected void DeletePermissionInternal(string domain, string code)
        {            
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                        "TELRARA_DELETEPERMISSION");
           
            // The permission is located by domain and code.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                           255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CODE",
                                                          255, code);
            
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();

                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    return;
                }
                switch (errorCode)
                {
                    // 1020 is an unknown permission code and 1021 a code matched by more than one
                    // permission.
                    case 1020:
                        throw new PermissionNotFoundException(domain, code);
                    case 1021:
                        throw new AmbiguousPermissionFoundException(domain, code);                    
                    default:
                        // Unmapped statuses carry their number, e.g. status 4 gives "Delete
                        // permission failed. Error '4'".
                        throw new DeletePermissionException(
                            string.Format("Delete permission failed. Error '{0}'", errorCode), errorCode);
                }
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Internal implementation for updating the access.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="info">The information about the Acl (AccessType, AccessSubject, AccessObject , Permission).</param>        
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessObjectNotFoundException">Thrown when the Access object is unknown.</exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">Thrown when more than one access object exists in the matching domain.</exception>
        /// <exception cref="PermissionNotFoundException">The permission is unknown</exception>
        /// <exception cref="AmbiguousPermissionFoundException">Thrown when more that one permission found with the specified code.</exception>
        /// <exception cref="AccessSubjectNotFoundException">Thrown when the Access subject is unknown.</exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">Thrown when more than one access subject exists in the matching domain.</exception>
        protected void UpdateAccessInternal(string domain, ACLInfo info)
        {           
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                       "TELRARA_UPDATEACL");
           
            // The domain scopes all three code lookups the procedure performs.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            // The AccessType enum is cast to byte before being added as an integer parameter, so
            // only the low eight bits of its value reach the procedure; a value of 1 is sent as 1.
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_TYPE",
                                                          (byte)(info.AccessType));
            // Subject, object and permission codes identify the entry; the procedure resolves each
            // and reports which lookup failed.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ASCode",
                                                          255, info.AccessSubject);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_AOCode",
                                                          255, info.AccessObject);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PERMISSIONCODE",
                                                          255, info.Permission);
            
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();
                // Status 0 means the ACL entry was written.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {                  
                    return;
                }
                // Statuses put an entity prefix in front of the 1020/1021 pattern: 1xxxx for the
                // access object, 2xxxx for the subject and 3xxxx for the permission. Bare 1020 and
                // 1021 concern the ACL entry itself, so 21020, for example, means the subject code
                // was not found.
                switch (errorCode)
                {
                    case 11020:
                        {
                            throw new AccessObjectNotFoundException(domain, info.AccessObject);
                        }                        
                    case 11021:
                        {                            
                            throw new AmbiguousAccessObjectFoundException(domain, info.AccessObject);
                           
                        }
                    case 21020:
                        {
                            throw new AccessSubjectNotFoundException(domain, info.AccessSubject);
                        }
                    case 21021:
                        {
                            throw new AmbiguousAccessSubjectFoundException(domain, info.AccessSubject);
                        }
                    case 31020:
                        {
                            throw new PermissionNotFoundException(domain, info.Permission);

                        }
                    case 31021:
                        {
                            throw new AmbiguousPermissionFoundException(domain, info.Permission);
                        }
                    // A new ACLInfo holding only the three identifying codes is attached, so the
                    // exception does not carry the requested AccessType.
                    case 1020:
                        {
                            throw new ACLNotFoundException(domain, new ACLInfo
                            {
                                AccessObject = info.AccessObject,
                                AccessSubject = info.AccessSubject,
                                Permission = info.Permission
                            });
                        }
                    case 1021:
                        {
                            throw new AmbiguousACLFoundException(domain, new ACLInfo
                            {
                                AccessObject = info.AccessObject,
                                AccessSubject = info.AccessSubject,
                                Permission = info.Permission
                            });
                        }
                    // Any status outside the eight mapped ones, such as 41020, ends up in
                    // UpdateACLException with that number.
                    default:
                        {
                            throw new UpdateACLException(string.Format("Update ACL failed. Error '{0}'", errorCode), errorCode);
                        }
                }
            }
            catch (SqlException e)
            {
                // Unlike the create and delete methods above, SQL errors here are wrapped in
                // DbAdapterException tagged with the operation name "UpdateAccess".
                throw new DbAdapterException("UpdateAccess", e);
            }
           
        }

        /// <summary>
        /// Internal implementation for deleting the access.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="accessSubject">The accessSubject code.</param>
        /// <param name="accessObject">The accessObject code.</param>
        /// <param name="permission">The permission code.</param>        
        /// <exception cref="DbAdapterException">Thrown when creation failed.</exception>
        /// <exception cref="Security.Exceptions.DomainDbAdapterException">Thrown when error occurs.</exception>
        /// <exception cref="AccessObjectNotFoundException">Thrown when the Access object is unknown.</exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">Thrown when more than one access object exists in the matching domain.</exception>
        /// <exception cref="PermissionNotFoundException">The permission is unknown</exception>
        /// <exception cref="AmbiguousPermissionFoundException">Thrown when more that one permission found with the specified code.</exception>
        /// <exception cref="AccessSubjectNotFoundException">Thrown when the Access subject is unknown.</exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">Thrown when more than one access subject exists in the matching domain.</exception>
        protected void DeleteAccessInternal(string domain, string accessSubject,string accessObject, string permission)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                        "TELRARA_DELETEACL");
           
            // The same three codes as in UpdateAccessInternal identify the entry; no access type
            // is sent for a deletion.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DOMAIN",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_ASCode",
                                                          255, accessSubject);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_AOCode",
                                                          255, accessObject);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_PERMISSIONCODE",
                                                         255, permission);           
            
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();
                // Status 0 means the entry was removed.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {                   
                    return;
                }
                // Uses the same prefixed status scheme as UpdateAccessInternal. For example, 31021
                // means the permission code matched more than one permission, and bare 1020 means
                // the three codes resolved but no ACL entry joins them.
                switch (errorCode)
                {
                    case 11020:
                        {
                            throw new AccessObjectNotFoundException(domain, accessObject);
                        }                        
                    case 11021:
                        {                           
                            throw new AmbiguousAccessObjectFoundException(domain, accessObject);
                        }
                    case 21020:
                        {
                            throw new AccessSubjectNotFoundException(domain, accessSubject);
                        }
                    case 21021:
                        {
                            throw new AmbiguousAccessSubjectFoundException(domain, accessSubject);
                        }
                    case 31020:
                        {
                            throw new PermissionNotFoundException(domain, permission);

                        }
                    case 31021:
                        {
                            throw new AmbiguousPermissionFoundException(domain, permission);
                        }
                    case 1020:
                        {
                            // The ACL exceptions describe the requested triple through a new
                            // ACLInfo built from the three method arguments.
                            throw new ACLNotFoundException(domain, new ACLInfo
                            {
                                AccessObject = accessObject,
                                AccessSubject = accessSubject,
                                Permission = permission
                            });
                        }
                    case 1021:
                        {
                            throw new AmbiguousACLFoundException(domain, new ACLInfo
                            {
                                AccessObject = accessObject,
                                AccessSubject = accessSubject,
                                Permission = permission
                            });
                        }
                    default:
                        {
                            // Unmapped statuses become DeleteACLException with the number, e.g.
                            // "Delete ACL failed. Error '12'".
                            throw new DeleteACLException(string.Format("Delete ACL failed. Error '{0}'", errorCode), errorCode);
                        }
                }
            }
            catch (SqlException e)
            {
                // SQL errors are wrapped with the operation name "DeleteAccess", matching
                // UpdateAccessInternal.
                throw new DbAdapterException("DeleteAccess", e);
            }
        }

        /// <summary>
        /// Reads all ACL rows for one access object from a stored procedure that returns both a
        /// result set and a status. Rows are collected first and the status is checked only after
        /// the reader closes, so when the status is nonzero the rows already read are discarded and
        /// an exception is thrown instead.
        /// </summary>
        protected ACLWithAccessSubjectTypeInfo[] GetACLByAccessObjectInternal(string domain, string accessObject)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                      "TELRARA_GETACLINFOBYAO");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DomainId",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_AccessObjectCode",
                                                          255, accessObject);
            // This return-value parameter is only populated once the result set has been fully
            // consumed and the reader closed.
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                   SqlDbType.Int, 0, null,
                                                                                   ParameterDirection.ReturnValue);
            try
            {
                var result = new List<ACLWithAccessSubjectTypeInfo>();
                DbDataReader read = cmd.ExecuteReader();
                while (read.Read())
                {
                    // Rows with NULL in the first column are skipped; the remaining rows are
                    // mapped by column name, not position.
                    if (!read.IsDBNull(0))
                    {
                        result.Add(ACLWithAccessSubjectTypeInfoFromReader(read));
                    }
                }
                // the return value is only available once the reader is closed
                read.Close();
                // Read only after the Close call above, when the procedure's return value has
                // arrived.
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    // Status 0 with no rows yields a zero-length array.
                    return result.ToArray();
                }
                switch (errorCode)
                {
                    // 1020 and 1021 here mean the access object code is unknown or matches more
                    // than one object.
                    case 1020:
                        {
                            throw new AccessObjectNotFoundException(domain, accessObject);
                        }                       
                    case 1021:
                        {
                            throw new AmbiguousAccessObjectFoundException(domain, accessObject);
                        }
                    default:
                        // Unmapped statuses raise DomainDbAdapterException carrying the raw
                        // number.
                        throw new DomainDbAdapterException(errorCode);
                }
            }
            catch (SqlException e)
            {
                // SQL errors are wrapped with the operation name "GetACLByAccessObject".
                throw new DbAdapterException("GetACLByAccessObject", e);
            }
        }
        /// <summary>
        /// Maps the current reader row to an ACL entry using the columns PermissionCode,
        /// AccessSubjectCode, AccessSubjectType and AccessType; the row's access object is not
        /// filled in.
        /// </summary>
        protected ACLWithAccessSubjectTypeInfo ACLWithAccessSubjectTypeInfoFromReader(DbDataReader reader)
        {
            // Rejects a null reader before any column is accessed.
            ValidationHelper.ValidateNotNullObject(reader, "reader");
            
            // AccessType is read as an integer and converted to the enum with AccessType.Positive
            // passed as the default value; the string columns go through the safe string
            // converter.
            return new ACLWithAccessSubjectTypeInfo()
            {
                Permission = ConvertHelper.SafeObjectToString(reader["PermissionCode"]),
                AccessSubject = ConvertHelper.SafeObjectToString(reader["AccessSubjectCode"]),     
                AccessSubjectType = ConvertHelper.SafeObjectToString(reader["AccessSubjectType"]),            
                AccessType = ConvertHelper.SafeIntToEnum<AccessType>(ConvertHelper.SafeObjectToInt(reader["AccessType"]), AccessType.Positive)               
            };
            
        }
        #region Protected Methods
        /// <summary>
        /// Handles the error code.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="result">The result.</param>
        protected virtual void HandleErrorCode(string domain, int result)
        {
            // Passes a null session id, so the session exceptions raised by the overload below
            // carry no sid.
            HandleErrorCode(domain, null, result);
        }

        /// <summary>
        /// Handles the error code.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="sid">The sid.</param>
        /// <param name="result">The result.</param>
        protected virtual void HandleErrorCode(string domain, string sid, int result)
        {
            // These numbers are read as session failures here, while the same numbers mean other
            // things elsewhere in this class. 1004 is a duplicate code in the create methods but
            // session expiry here, and 1020 is a missing entity there but a missing session here.
            if (result == 1003)
            {
                throw new CreateSessionException(domain);
            }
            if (result == 1020)
            {
                throw new SessionNotFoundException(domain, sid);
            }
            if (result == 1021)
            {
                throw new AbmiguousSessionException(domain, sid);
            }
            // Statuses other than 1003, 1020, 1021 and 1004 fall through without throwing, leaving
            // the caller to decide what to raise.
            if (result == 1004)
            {
                throw new SessionExpiredException(domain, sid);
            }
        }

        #endregion

        /// <summary>
        /// Returns a new SqlCommand with no connection, text or parameters set.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }
        
        /// <summary>
        /// InvalidSessionException and SessionNotFoundException return immediately and never reach
        /// the base handling; every other exception goes to the base class. The public wrappers
        /// rethrow afterwards in every case, so this only decides whether the base handling runs.
        /// </summary>
        protected override void HandleException(Exception exception)
        {
            // ignore
            if (exception is InvalidSessionException || exception is SessionNotFoundException)
            {
                return;
            }

            // All exception types other than the two session ones are handled by the base class.
            base.HandleException(exception);
        }        

        #region private methods

        /// <summary>
        /// Checks only the 255-character bound, the same size every domain parameter in this class
        /// is declared with.
        /// </summary>
        protected virtual void ValidateDomain(string domain)
        {
            ValidationHelper.ValidateMaxLength(domain, 255, "domain");
        }

        /// <summary>
        /// Requires a non-null info, then applies the 255-character bound used for every string
        /// parameter. Code and Name go through ValidateMaxLength, while CreatedBy, ModifiedBy and
        /// AccessObjectType go through ValidateNullOrMaxLength.
        /// </summary>
        private void ValidateAccessObjectInfo(AccessObjectInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");            
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy,255, "createdBy");                        
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy,255, "modifiedBy");
            ValidationHelper.ValidateNullOrMaxLength(info.AccessObjectType,255, "AccessObjectType");
        }

        /// <summary>
        /// Same checks as for access objects, minus AccessObjectType, which a type does not have.
        /// </summary>
        private void ValidateAccessObjectTypeInfo(AccessObjectTypeInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy,255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy,255, "modifiedBy");

        }

        /// <summary>
        /// Permissions are checked like access objects, including the AccessObjectType code they
        /// reference.
        /// </summary>
        private void ValidatePermissionInfo(PermissionInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy,255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy,255, "modifiedBy");
            ValidationHelper.ValidateNullOrMaxLength(info.AccessObjectType,255, "AccessObjectType");
        }
        
        /// <summary>
        /// Only the three identifying codes are bound-checked, each through
        /// ValidateNullOrMaxLength; the AccessType value is not checked.
        /// </summary>
        private void ValidateACLInfo(ACLInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");           
            ValidationHelper.ValidateNullOrMaxLength(info.AccessSubject,255, "AccessSubject");
            ValidationHelper.ValidateNullOrMaxLength(info.AccessObject,255, "AccessObject");
            ValidationHelper.ValidateNullOrMaxLength(info.Permission,255, "Permission");
           

        }

        /// <summary>
        /// Type is checked with the same ValidateMaxLength helper as Code and Name, not with the
        /// null-accepting variant used for the audit fields.
        /// </summary>
        private void ValidateAccessSubjectInfo(AccessSubjectInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");           
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy,255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy,255, "modifiedBy");
            ValidationHelper.ValidateMaxLength(info.Type, 255, "type");           
        }

      
        #endregion
    }
}
